/*
 * Drives the shared running game to check the high score table and awards from play through
 * storage and back. NewGame starts an adventure, and Choose and OpensInFullVersionAndNagsInTrial
 * walk the main menu. WithNewHighscoreComponent builds a second component over a named container
 * so a test can read the stored table as a restart would, then puts the game's component back as
 * Global. Private screen state is read by reflection through Field. Trial mode is switched off
 * only inside a try whose finally turns it back on.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace rogue.Tests
{
    /// <summary>
    /// The high score table and the awards, through the running game.
    /// </summary>
    [Collection("game")]
    public class ScoresAndAwardsTests
    {
        /// <summary>
        /// The container the game's own table is stored in, so a fresh component over it reads what
        /// the death just saved.
        /// </summary>
        const string HighscoreContainer = "Dungeon Adventure - Highscores";

        readonly GameHarness game;

        public ScoresAndAwardsTests(GameHarness harness)
        {
            game = harness;
        }

        /// <summary>
        /// Starts a new adventure on floor 1, as Begin your Adventure does once the tutorial is done.
        /// </summary>
        Main NewGame()
        {
            game.ResetToMainMenu();
            game.Do(() =>
            {
                ColorPref.TutorialState = TutorialState.Completed;
                LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new GameplayScreen(null));
            });
            // The attract demo behind the menu is also a GameplayScreen, so only an active one
            // outside attract mode counts as the new game.
            game.WaitFor(() => game.Screens.GetScreens().OfType<GameplayScreen>()
                                   .Any(g => g.main != null && !g.main.AttractMode && g.IsActive), "a new game");
            return game.Do(() => game.Screens.GetScreens().OfType<GameplayScreen>().Last().main);
        }

        /// <summary>
        /// Makes a component as the game does at start, runs f with it as the Global one, and puts
        /// the game's own component back.
        /// </summary>
        T WithNewHighscoreComponent<T>(string container, Func<HighscoreComponent, T> f)
        {
            return game.Do(() =>
            {
                // Making a component replaces Global, so the game's own component is kept here and
                // put back in finally, even when f throws or an assertion in it fails.
                HighscoreComponent own = HighscoreComponent.Global;
                try
                {
                    return f(new HighscoreComponent(game.Game, null, container));
                }
                finally
                {
                    // Global is set back through reflection, which calls its setter whatever that
                    // setter's access.
                    typeof(HighscoreComponent).GetProperty("Global").SetValue(null, own);
                }
            });
        }

        /// <summary>
        /// True while any screen of type T is in the list, whatever its state.
        /// </summary>
        bool Showing<T>() where T : GameScreen
        {
            return game.Screens.GetScreens().OfType<T>().Any();
        }

        /// <summary>
        /// Only fields declared on o's own runtime type are found; a private field of a base class
        /// gives null here and a NullReferenceException on GetValue.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Once the main menu takes input (after its saved game check), highlights the entry of
        /// that text and holds A until opened holds.
        /// </summary>
        void Choose(string text, Func<bool> opened, string what)
        {
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            // The last screen must be an active MainMenuScreen whose non-public IsInputEnabled is
            // true, or the highlight and press below could be lost.
            game.WaitFor(() =>
            {
                MainMenuScreen menu = game.Screens.GetScreens().Last() as MainMenuScreen;
                return menu != null && menu.ScreenState == ScreenState.Active && menu.IsActive &&
                       (bool)typeof(GameScreen).GetProperty("IsInputEnabled", hidden).GetValue(menu);
            }, "the main menu to take input");
            game.Do(() =>
            {
                GameHarness.Select(game.Screens.GetScreens().OfType<MainMenuScreen>().Last(), text);
            });
            game.PressUntil(GameHarness.Enter, opened, what);
        }

        /// <summary>
        /// In the full version the entry opens its screen, which use tries and B leaves (its
        /// exitingField set); in the trial the entry opens the nag screen.
        /// </summary>
        void OpensInFullVersionAndNagsInTrial(string entry, Func<GameScreen, bool> isScreen, string exitingField, Action<GameScreen> use)
        {
            // The full version comes first; the finally turns trial mode back on, the state the
            // trial half below and the other tests run in.
            Guide.SimulateTrialMode = false;
            try
            {
                game.ResetToMainMenu();
                Choose(entry, () => game.Screens.GetScreens().Any(isScreen), entry);
                GameScreen screen = game.Do(() => game.Screens.GetScreens().Last(isScreen));
                use(screen);
                // B is pressed until the screen's own exiting flag is set, then the wait below
                // needs the screen gone and the menu back.
                game.PressUntil(GameHarness.Escape, () => Field<bool>(screen, exitingField), "B to leave " + entry);
                game.WaitFor(() => !game.Screens.GetScreens().Any(isScreen) && Showing<MainMenuScreen>(), "the main menu");
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
            // A fresh menu in trial mode, where the same entry must bring up the nag screen.
            game.ResetToMainMenu();
            Choose(entry, () => Showing<BuyMeNagScreen>(), "the nag screen");
        }

        /// <summary>
        /// GetHighscores fills the array from the front and returns the count, so Take drops the
        /// unused slots; with 12 stored scores the result has 12 items, and never more than 20.
        /// </summary>
        static Highscore[] Scores(HighscoreComponent h, string filter)
        {
            Highscore[] into = new Highscore[20];
            return into.Take(h.GetHighscores(into, filter)).ToArray();
        }

        [Fact]
        public void AScoreSetAtDeathIsListedFirstAndSurvivesAReload()
        {
            Main main = NewGame();
            game.Do(() =>
            {
                // The gold becomes the recorded score, and zero health kills the player, which
                // brings up the death screen.
                main.player.Gold = 987654;
                main.player.CurHealth = 0;
            });
            game.WaitFor(() => Showing<DeathScreen>(), "the death screen");
            game.PressUntil(GameHarness.Enter, () => !Showing<DeathScreen>(), "A to leave the death screen");
            game.WaitFor(() => Showing<HighScoreScreen>(), "the high score screen");

            // The filter "1" keeps the scores whose message begins with 1, and the new score is
            // the highest of them, so it comes first.
            Highscore first = game.Do(() => Scores(HighscoreComponent.Global, "1")[0]);
            Assert.Equal(987654, first.Score);
            Assert.Equal("11", first.Message);
            Assert.StartsWith("Player#", first.Gamer);

            // A new component over the same container, after Reload, must return a score identical
            // through Encode, which shows the score was written to storage.
            Highscore reloaded = WithNewHighscoreComponent(HighscoreContainer, h =>
            {
                HighscoreComponent.Reload();
                return Scores(h, "1")[0];
            });
            Assert.Equal(first.Encode(), reloaded.Encode());

            HighScoreScreen scores = game.Screen<HighScoreScreen>();
            // Leaving the scores returns to the main menu that the next test may expect.
            game.PressUntil(GameHarness.Enter, () => Field<bool>(scores, "Exiting"), "A to leave the scores");
            game.WaitFor(() => Showing<MainMenuScreen>() && !Showing<HighScoreScreen>(),
                         "the main menu after the scores");
        }

        [Fact]
        public void AwardsUnlockedInPlayAreSavedAndReadBack()
        {
            string[] titles = { "The Adventure Begins", "Nothing's Going to Keep You Down" };
            // Award titles can hold line breaks, which are matched as spaces; Single throws unless
            // exactly one award has the title.
            Func<string, AwardComponent.Award> award = title =>
                AwardComponent.AwardList.Single(a => a.Title.Replace('\n', ' ') == title);
            Main main = NewGame();
            game.Do(() =>
            {
                foreach (string title in titles)
                    award(title).HasGotten = false;
                // Standing on the first staircase lets LB take the player down to level 2.
                main.player.Position = main.level.staircases[0].position;
            });
            game.PressUntil(GameHarness.PageUp, () => main.level.CURRENT_LEVEL == 2, "LB down the stairs");
            // Down to 1 hp, then healed to full.
            game.Do(() => main.player.CurHealth = 1);
            // A few frames at 1 hp let the game see the low point before the heal.
            game.Frames(10);
            game.Do(() => main.player.CurHealth = main.player.MaxHealth);
            game.WaitFor(() => titles.All(t => award(t).HasGotten), "both awards");
            DateTime[] got = game.Do(() => titles.Select(t => award(t).gotWhen).ToArray());

            DateTime[] readBack = game.Do(() =>
            {
                // Building an AwardComponent replaces the static awardComponent, so the game's own
                // is put back at once; Update on the new one is expected to read the stored awards
                // into AwardList.
                AwardComponent own = AwardComponent.awardComponent;
                AwardComponent restarted = new AwardComponent(game.Game);
                AwardComponent.awardComponent = own;
                restarted.Update(new GameTime());
                // An award not marked as gotten maps to DateTime.MinValue, so it cannot match a
                // recorded time.
                return titles.Select(t => award(t).HasGotten ? award(t).gotWhen : DateTime.MinValue).ToArray();
            });
            Assert.Equal(got, readBack);
            // Leaves the game for the next test, which may expect the main menu.
            game.ResetToMainMenu();
        }

        [Fact]
        public void TopAdventurersListsScoresAndTakesItsButtons()
        {
            game.ResetToMainMenu();
            game.Do(() =>
            {
                DateTime when;
                // Twelve scores, 1 to 12, with messages "11" to "112", all in mode 1.
                for (int i = 1; i <= 12; i++)
                    HighscoreComponent.Global.SetNewScore(PlayerIndex.One, PlayerIndex.One, "Player#f", i, "1" + i, false, out when);
            });
            // From row 0, Down gives 1, Right adds ten for 11, Left takes one row back to 1, and
            // Up returns to 0.
            OpensInFullVersionAndNagsInTrial("Top Adventurers", s => s is HighScoreScreen, "Exiting", hs =>
            {
                game.WaitFor(() => Field<bool>(hs, "FinishedLoading"), "the scores");
                Assert.True(game.Do(() => Field<int>(hs, "NumberOfScores")) >= 12);
                // The stick moves one row up or down, ten left or right.
                foreach (var move in new[] { (GameHarness.Down, 1), (GameHarness.Right, 11), (GameHarness.Left, 1), (GameHarness.Up, 0) })
                    game.PressUntil(move.Item1, () => Field<int>(hs, "yOffSet") == move.Item2, "row " + move.Item2);
                game.PressUntil(GameHarness.KeyX, () => !Field<bool>(hs, "ScoreTypeIsLocal"), "X to all scores");
                // The type of cycleState is not named here, so its value is compared by its name
                // through ToString.
                game.PressUntil(GameHarness.PageDown, () => Field<object>(hs, "cycleState").ToString() == "Manual", "RB");
                game.PressUntil(GameHarness.PageUp, () => Field<object>(hs, "cycleState").ToString() == "AutoCycle", "LB");
                // Cleared first so only the message Y produces can satisfy the check; its prefix
                // accepts any score beginning with 1, such as 12.
                game.Do(() => TellAFriend.tafc.Message = "");
                game.PressUntil(GameHarness.KeyY, () => TellAFriend.tafc.Message.StartsWith("Try and beat my high score of 1"), "Y to brag");
            });
        }

        [Fact]
        public void AwardmentsListsTheAwardsAndScrolls()
        {
            // The awards screen is matched by its type name, and scrolling down is seen as YOffset
            // falling below zero.
            OpensInFullVersionAndNagsInTrial("Awardments", s => s.GetType().Name == "DisplayAwardsScreen", "nowExiting", awards =>
                game.PressUntil(GameHarness.Down, () => Field<int>(awards, "YOffset") < 0, "the stick to scroll"));
        }

        [Fact]
        public void ScoresAreKeptBestFirstFilteredByModeAndByPlayerWithoutRepeats()
        {
            // A separate container, so the game's own table is left alone.
            const string container = "Dungeon Adventure - Highscores rules";
            game.ResetToMainMenu();
            string file = WithNewHighscoreComponent(container, h =>
            {
                DateTime when;
                h.SetNewScore(PlayerIndex.One, PlayerIndex.One, "Player#a", 100, "13", false, out when);
                h.SetNewScore(PlayerIndex.One, PlayerIndex.One, "Other#b", 300, "12", false, out when);
                h.SetNewScore(PlayerIndex.One, PlayerIndex.One, "Player#c", 100, "14", false, out when);
                h.SetNewScore(PlayerIndex.One, PlayerIndex.One, "Player#d", 200, "29", false, out when);
                // An empty gamer name is listed as "Player".
                h.SetNewScore(PlayerIndex.One, PlayerIndex.One, "", 50, "15", false, out when);
                // The container holds a single file, the table just written.
                return Directory.GetFiles(StorageComponent.GetStorageDevice().OpenContainer(container).Path).Single();
            });
            // A copy of every stored score and a line Decode rejects, as a merged table could hold.
            File.AppendAllLines(file, File.ReadAllLines(file).Concat(new[] { "not a score" }).ToArray());

            string[] table = WithNewHighscoreComponent(container, h =>
            {
                HighscoreComponent.Reload();
                // Ten load: five scores and their five copies, while the bad line is dropped.
                int loaded = Scores(h, null).Length;
                h.RemoveDuplicates();
                // The second slot is filled in advance so the check shows it gets overwritten.
                Highscore[] mine = new Highscore[2] { null, new Highscore() };
                int count = h.GetHighscores(mine, PlayerIndex.One, "1");
                return new[]
                {
                    loaded + " " + string.Join(",", Scores(h, "1").Select(s => s.Gamer + " " + s.Score)),
                    string.Join(",", Scores(h, "").Select(s => s.Message)),
                    count + " " + string.Join(",", mine.Select(s => s.Gamer)),
                };
            });

            // Equal scores: the later one first. "2" is the mode of another game type.
            Assert.Equal("10 Other#b 300,Player#c 100,Player#a 100,Player 50", table[0]);
            // With the empty filter all five come back by score, 300, 200, 100, 100, 50, with the
            // later 100 ("14") ahead of the earlier one ("13").
            Assert.Equal("12,29,14,13,15", table[1]);
            // Two go into the array, Player#c before Player#a, and Other#b is left out.
            Assert.Equal("2 Player#c,Player#a", table[2]);
            // After the copies are removed the file holds the five scores only, without the copies
            // or the bad line.
            Assert.Equal(5, File.ReadAllLines(file).Length);
        }

        [Fact]
        public void HighscoreStorageAndNetworkFormatsRoundTripAndDecodeRejectsBadLines()
        {
            // Encode and Decode form the stored text form, while Write and Read carry a score over
            // a network packet.
            Highscore h = new Highscore { When = new DateTime(2024, 5, 6, 7, 8, 9), Gamer = "Player#male human fighter", Score = 42, Message = "17" };
            Highscore decoded = new Highscore();
            Assert.True(decoded.Decode(h.Encode()));
            Assert.Equal(h.Encode(), decoded.Encode());

            PacketWriter writer = new PacketWriter();
            Assert.True(h.Write(writer));
            PacketReader reader = new PacketReader();
            reader.SetData(writer.TakeData());
            Highscore received = new Highscore();
            Assert.True(received.Read(reader));
            Assert.Equal(h.Encode(), received.Encode());
            // The packet held one score, so a second Read finds nothing and returns false.
            Assert.False(received.Read(reader));

            // Rejected: null, empty, three or five fields instead of four, a first or third field
            // that is not a number, and a negative first field.
            foreach (string bad in new[] { null, "", "1;a;2", "1;a;b;2;3", "x;a;2;11", "1;a;y;11", "-1;a;2;11" })
                Assert.False(new Highscore().Decode(bad), bad ?? "null");
        }
    }
}
