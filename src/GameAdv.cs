/*
 * Builds a fixed, static catalogue of three game adverts, each with a title, a one-line
 * description, box art and a list of bullet points, and loads the two fonts used to draw them.
 * Load must run before Games, Font or BulletFont are read, since all of them stay null until then.
 * Several bullet points carry embedded \n breaks so that long quotes span more than one drawn
 * line.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
class GameAdv
{
    /// <summary>
    /// Box art texture, loaded through the content manager passed to Load.
    /// </summary>
    public Texture2D boxart;
    public string title;
    public string description;
    public List<string> bulletpoints;
    /// <summary>
    /// Shared list of all adverts; each Load call replaces it with a new list of the same three
    /// entries.
    /// </summary>
    public static List<GameAdv> Games;
    public static void Load(ContentManager content)
    {
        Games = new List<GameAdv>();
        GameAdv g1 = new GameAdv();
        g1.title = "A Game of Tennis";
        g1.boxart = content.Load<Texture2D>("games/agot");
        g1.description = "The classic tennis game you love, brought into the 21st century.";
        // In this list both quotes put their source on its own line after a \n break.
        g1.bulletpoints = new List<string>()
        {
            "Global Scoreboards",
            "Local and online multiplayer",
            "Adaptive difficulty for all player levels",
            "\"...you did a great job! It's amazing how such a simple game holds up \nso well after all this time... but it's the features (online and Global\nScoreboards) that you've added that make it worth the purchase.\"\n- Xbox.com forums",
            "\"Fun to see this classic back in action. Now we need paddle controllers!\"\n- XNA Peer Review forums",
        };
        Games.Add(g1);

        GameAdv g2 = new GameAdv();
        g2.title = "Awesome Tank";
        g2.boxart = content.Load<Texture2D>("games\\at");
        g2.description = "Exposive tank warfare at it's finest.";
        g2.bulletpoints = new List<string>()
        {
            "Addictive single player mode",
            "Local, System Link and LIVE co-op",
            "Global Scoreboards for all game modes",
            "8/10: \"Awesome Tank in a word is...well...\"Awesome.\" It truly\nlives up to it's name in terms of its fun gameplay, co-op \nmultiplayer, and endless replay value. This is a game you can't\nafford to pass up on.\" - SFX-360.com",
            "\"Sure, there's always the silly programmer's test with crappy\ngraphics but if you download and try each game on the service\nlike I do, you're going to find quite a few gems. And one of \nthese is Awesome Tank.\" - Xbox LIVE Community Team",
        };
        Games.Add(g2);

        GameAdv g3 = new GameAdv();
        g3.title = "GameFinder";
        g3.boxart = content.Load<Texture2D>("games\\gf");
        g3.description = "Rate games. Sort games. Find the best games to play.";
        g3.bulletpoints = new List<string>()
        {
            "Easily search through games on XBLIG to find the right one for you",
            "Share your opinion with other gamers through online ratings",
            "The most advanced sorting features on your Xbox, with\nthree different views, plus keyword, feature, and rating filters",
            "\"The best Indie Game App in the world ever!\nIt is a must have for anyone who wants to not only find the best\ncontent suitable for their gaming taste, their budget, or even\ntheir children - but even browsing through the games on a \nvirtual shelf is awesome in itself!\" - xboxic.com",
            "\"I think this is the only app I've come across which deserves a \nspot in indie games.\" - XNA Peer Review forums",
        };
        Games.Add(g3);

        // Fonts are loaded after the adverts, so a box art that fails to load throws before either
        // font is set.
        Font = content.Load<SpriteFont>("games\\Font");
        BulletFont = content.Load<SpriteFont>("games\\bulletFont");
    }
    /// <summary>
    /// Font and BulletFont can only be set by Load.
    /// </summary>
    public static SpriteFont Font { get; private set; } public static SpriteFont BulletFont { get; private set; }
}
}
