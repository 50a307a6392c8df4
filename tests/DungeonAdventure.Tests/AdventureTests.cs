using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Xunit;

namespace rogue.Tests
{
    /// <summary>
    /// A new adventure as a player runs it: character creation, the dungeon, fighting, items,
    /// stairs, hunger and death.
    /// </summary>
    [Collection("game")]
    public class AdventureTests : IDisposable
    {
        readonly GameHarness game;
        readonly TutorialState tutorial;
        readonly bool shownTip;
        readonly GraphicMode graphicMode;

        const int Home = 0x4000004A, End = 0x4000004D;
        const int NumPad4 = 0x4000005C, NumPad5 = 0x4000005D;

        public AdventureTests(GameHarness harness)
        {
            game = harness;
            tutorial = ColorPref.TutorialState;
            shownTip = ColorPref.ShownOptionsPlugMenu;
            graphicMode = ColorPref.GraphicMode;
        }

        public void Dispose()
        {
            game.Do(() =>
            {
                ColorPref.TutorialState = tutorial;
                ColorPref.ShownOptionsPlugMenu = shownTip;
                ColorPref.GraphicMode = graphicMode;
                Control.CurrentControllingDevice = ControllingDevice.GamePad;
                Control.SetDefaultKeyBindings();
            });
        }

        #region Jobs

        [Fact]
        public void BeginLeadsThroughCharacterCreationIntoANewDungeon()
        {
            ToCharacterCreation();
            game.Tap(GameHarness.Escape);
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MainMenuScreen)
                               && !game.Screens.GetScreens().Any(s => s is CharacterCreationScreen), "B back to the main menu");

            ToCharacterCreation();
            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);                          // no, let me choose
            game.Tap(GameHarness.Enter);                          // rogue
            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);                          // Elf
            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);                          // Female
            game.Tap(GameHarness.Right);
            game.Tap(GameHarness.Enter);                          // sprite "2"
            game.Tap(GameHarness.Enter);                          // values OK
            Main main = Play();

            game.Do(() =>
            {
                Player.Description d = main.player.description;
                Assert.Equal(new object[] { Occupation.rogue, Race.Elf, Gender.Female, 2 },
                             new object[] { d.occupation, d.race, d.gender, d.IndexOfPlayerSprite });
                Level level = main.level;
                Assert.True(level.rooms.Count > 1 && level.doors.Count > 1);
                Assert.Single(level.staircases);
                Assert.NotEmpty(main.staticItems.levelItems);
                Assert.NotEmpty(main.staticMonsters.levelMonsters);
                Assert.All(main.staticMonsters.levelMonsters, m => Assert.True(Vector2.Distance(m.position, main.player.Position) >= 10));
                Assert.NotEmpty(Path(main, main.player.Position, level.staircases[0].position));
                ColorPref.GraphicMode = GraphicMode.Ascii;
            });
            game.Frames(5);
        }

        [Fact]
        public void WalkingStepsPicksUpFightsWaitsDashesSureMovesAndZooms()
        {
            Main main = NewAdventure();
            Vector2 p = Corridor(main);
            game.Do(() =>
            {
                Item gold = main.staticItems.GetGold(7);
                gold.position = p + Vector2.UnitX;
                main.staticItems.AddLevelItem(gold);
                Bat(main, p + new Vector2(3, 0), 1, 0).Frozen = true;
                main.level.UpdateItemTiles();
                main.random = new Rolls(0);
                Stats.Initialize(main);
            });

            game.Tap(GameHarness.Right);
            game.Tap(GameHarness.Right);
            Assert.Equal(new object[] { p + new Vector2(2, 0), 7, 2 }, game.Do(() => new object[] { main.player.Position, main.player.Gold, main.player.TotalTurns }));

            game.Tap(GameHarness.Right);                          // into the bat: it dies
            game.Tap(GameHarness.Enter);                          // wait
            Assert.Equal(new object[] { p + new Vector2(2, 0), 4, 0, 2, 10 },
                         game.Do(() => new object[] { main.player.Position, main.player.TotalTurns, main.staticMonsters.levelMonsters.Count, main.player.Level, main.player.Experience }));

            game.Tap(GameHarness.Right, GameHarness.KeyX);
            Assert.Equal(p + new Vector2(8, 0), game.Do(() => main.player.Position));

            game.Tap(GameHarness.Escape);
            game.Tap(GameHarness.Enter, GameHarness.Left);
            game.Tap(GameHarness.Escape);
            Assert.Equal(new object[] { p + new Vector2(7, 0), 1, false }, game.Do(() => new object[] { main.player.Position, main.player.NumSureMoves, main.InRadial }));

            UseKeyboard();
            game.Tap(NumPad4);
            game.Tap(NumPad5);
            for (int i = 0; i < 4; i++)
                game.Tap(GameHarness.PageUp);
            Assert.Equal(new object[] { p + new Vector2(6, 0), 7f }, game.Do(() => new object[] { main.player.Position, main.Scale }));
            game.Tap(End);
            Assert.Equal(4f, game.Do(() => main.Scale));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// From the main menu through Begin to the first question of character creation, with the
        /// tutorial done and the options tip seen.
        /// </summary>
        void ToCharacterCreation()
        {
            game.ResetToMainMenu();
            game.Do(() =>
            {
                ColorPref.TutorialState = TutorialState.Completed;
                ColorPref.ShownOptionsPlugMenu = true;
            });
            game.WaitFor(() => !MainMenuScreen.CheckForSaveOurself && !game.Screens.GetScreens().Any(s => s is SaveGameScreen), "the save check");
            game.Frames(5);
            // A saved adventure puts Continue above Begin, and Begin then asks to confirm.
            bool saved = game.Do(() => MainMenuScreen.IsSaveThere);
            if (saved)
                game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);
            if (saved)
            {
                game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MessageBoxScreen), "the confirmation");
                game.Tap(GameHarness.Enter);
            }
            game.WaitFor(() => game.Screens.GetScreens().OfType<CharacterCreationScreen>().Any(s => s.IsActive), "character creation");
        }

        /// <summary>
        /// A new adventure with the character chosen for the player.
        /// </summary>
        Main NewAdventure()
        {
            ToCharacterCreation();
            game.Tap(GameHarness.Enter);
            game.Tap(GameHarness.Enter);
            return Play();
        }

        /// <summary>
        /// Waits for the new game to load and take turns, and returns it.
        /// </summary>
        Main Play()
        {
            Func<Main> play = () => game.Screens.GetScreens().OfType<GameplayScreen>()
                .Where(g => g.FinishedLoading && g.main != null && !g.main.AttractMode && g.IsActive).Select(g => g.main).FirstOrDefault();
            game.WaitFor(() => play() != null && play().Millisecs > 0, "the new game");
            return game.Do(play);
        }

        /// <summary>
        /// Empties the level of monsters, items and stairs and carves open floor round (20,20),
        /// closed by a wall at x 29, with the player at (20,20).
        /// </summary>
        Vector2 Corridor(Main main)
        {
            Vector2 p = new Vector2(20, 20);
            game.Do(() =>
            {
                main.staticMonsters.levelMonsters.Clear();
                main.staticItems.levelItems.Clear();
                main.level.staircases.Clear();
                for (int x = 10; x < 30; x++)
                    for (int y = 18; y < 23; y++)
                        main.level.SetTile(x, y, x == 29 ? TileType.VerticalWall : TileType.Floor);
                main.player.Position = p;
                main.level.ResetTileCoveredByStatus();
                main.level.SetTilesVisible(p);
            });
            return p;
        }

        /// <summary>
        /// A bat at pos with the given health and strength that always hits.
        /// </summary>
        static Monster Bat(Main main, Vector2 pos, int health, int strength)
        {
            Monster m = main.staticMonsters.CreateMonster();
            m.position = pos;
            m.combat = new Combat_Monster { Health = health, MaxHealth = health, Strength = strength, Accuracy = 100, Level = 1, Experiance_Drop = 10 };
            main.staticMonsters.AddLevelMonster(m);
            main.level.SetTileCovered(pos, CoveredBy.Monster);
            return m;
        }

        void UseKeyboard()
        {
            game.Do(() =>
            {
                Control.CurrentControllingDevice = ControllingDevice.USBKeyboard;
                Control.SetDefaultKeyBindings();
            });
        }

        static List<Node> Path(Main main, Vector2 from, Vector2 to)
        {
            Node[,] nodes = new Node[Map.LevelXsize, Map.LevelYsize];
            foreach (Tile t in main.level.tiles)
                nodes[(int)t.position.X, (int)t.position.Y] = new Node(t.tileType != TileType.Empty && t.tileType != TileType.HorizontalWall && t.tileType != TileType.VerticalWall, false);
            return new PathFinder(nodes).SearchPath((int)from.X, (int)from.Y, (int)to.X, (int)to.Y);
        }

        /// <summary>
        /// Answers each Next from a script, then the lowest value allowed.
        /// </summary>
        class Rolls : Random
        {
            readonly Queue<int> rolls;

            public Rolls(params int[] script)
            {
                rolls = new Queue<int>(script);
            }

            public override int Next(int minValue, int maxValue)
            {
                return rolls.Count > 0 ? rolls.Dequeue() : minValue;
            }
        }

        #endregion
    }
}
