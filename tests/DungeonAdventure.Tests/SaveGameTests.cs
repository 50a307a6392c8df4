/*
 * Plays saved games round trip through the real menus: a test starts a game, taps Space to reach
 * the pause menu, picks entries with Choose and answers message boxes with Answer, then checks the
 * save file, the main menu's entries and the game that comes back. Run wraps every test, setting
 * trial or full version from its argument and deleting the save afterwards. Played tells the
 * player's game apart from the attract demo behind the menu, and WaitForTheDemo is called before a
 * game is started or continued. Seen renders a game as text, so the level before saving and after
 * Continue can be compared in one assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace rogue.Tests
{
    /// <summary>
    /// Save and Exit, Continue, Forfeit and death: the saved game's round trip through the menus.
    /// </summary>
    [Collection("game")]
    public class SaveGameTests
    {
        const string Continue = "Continue your Adventure";
        readonly GameHarness game;

        public SaveGameTests(GameHarness harness)
        {
            game = harness;
        }

        string SaveFolder
        {
            get { return Path.Combine(game.DataFolder, "DungeonAdventure", "Dungeon Adventure - Save Data"); }
        }

        /// <summary>The game being played (not the attract demo), once loaded; else null.</summary>
        Main Played()
        {
            // A game counts only once it has finished loading, has a Main and is not in attract
            // mode, so a half-loaded game reads as null.
            return game.Screens.GetScreens().OfType<GameplayScreen>()
                .Where(g => g.FinishedLoading && g.main != null && !g.main.AttractMode).Select(g => g.main).FirstOrDefault();
        }

        bool MainMenuOffersContinue()
        {
            // Entries uses reflection on the live menu, so this must run on the game's thread
            // inside Do or WaitFor.
            return game.Screens.GetScreens().OfType<MainMenuScreen>().Any(m => GameHarness.Entries(m).Any(e => e.Text == Continue));
        }

        /// <summary>
        /// Highlights the entry of the menu at the top and presses A until something takes over.
        /// </summary>
        void Choose(string text)
        {
            MenuScreen menu = null;
            // The menu is captured inside the condition and must be topmost, fully Active rather
            // than still transitioning, and hold the entry, so taps are not spent on a screen that
            // is still sliding in.
            game.WaitFor(() => (menu = game.Screens.GetScreens().LastOrDefault() as MenuScreen) != null
                && menu.ScreenState == ScreenState.Active && GameHarness.Entries(menu).Any(e => e.Text == text), "a menu with " + text);
            game.Do(() => GameHarness.Select(menu, text));
            // Enter is tapped until the menu is covered or exiting, at most ten times. A tap read
            // in a slow frame can be lost, and stopping as soon as the menu is covered keeps spare
            // taps from reaching the next screen.
            for (int i = 0; i < 10 && game.Do(() => game.Screens.GetScreens().Last() == menu && !menu.IsExiting); i++)
                game.Tap(GameHarness.Enter);
        }

        /// <summary>
        /// Waits for a message box at the top, returns its text, and presses the key until it closes.
        /// </summary>
        string Answer(int key)
        {
            GameScreen box = null;
            game.WaitFor(() => (box = game.Screens.GetScreens().LastOrDefault()) is MessageBoxScreen
                && box.ScreenState == ScreenState.Active, "a message box");
            // The message is a private field, so it is read by reflection on the game's thread,
            // before the box closes.
            string text = game.Do(() => (string)typeof(MessageBoxScreen).GetField("message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            // The same capped retry as in Choose: at most ten taps, stopping once the box exits or
            // leaves the stack.
            for (int i = 0; i < 10 && game.Do(() => !box.IsExiting && game.Screens.GetScreens().Contains(box)); i++)
                game.Tap(key);
            return text;
        }

        /// <summary>
        /// Starts a new adventure as character creation does, past the tutorial.
        /// </summary>
        void StartPlaying()
        {
            game.ResetToMainMenu();
            WaitForTheDemo();
            game.Do(() =>
            {
                // With the tutorial marked done, the new game goes straight to play.
                ColorPref.TutorialState = TutorialState.Completed;
                // The demo is killed before the real GameplayScreen is loaded, so only one game
                // runs.
                GameplayScreen.Kill();
                LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new GameplayScreen(null));
            });
            game.WaitFor(() => Played() != null, "a new game");
        }

        /// <summary>
        /// The demo behind the main menu loads on a thread of its own that Kill cannot stop here;
        /// a game started before it has loaded would share the save's Main with it.
        /// </summary>
        void WaitForTheDemo()
        {
            game.WaitFor(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any(g => g.FinishedLoading), "the attract demo");
        }

        /// <summary>
        /// Saves a new game as the pause menu does, then opens a main menu that looks for the save
        /// as the first one after start does.
        /// </summary>
        void ToMainMenuWithASave()
        {
            StartPlaying();
            game.Do(() => SaveGameComponent.SAVEGAME());
            MainMenuScreen.CheckForSaveOurself = true;
            game.ResetToMainMenu();
            game.WaitFor(() => MainMenuOffersContinue(), "Continue on the main menu");
            // The demo that ResetToMainMenu starts must have loaded before a test presses
            // Continue, for the reason given above.
            WaitForTheDemo();
        }

        /// <summary>
        /// Runs a test's steps, in the full version if asked (the trial is restored after), and
        /// deletes the save it leaves so no other test finds one.
        /// </summary>
        void Run(bool fullVersion, Action steps)
        {
            // Trial mode is the state restored in finally; a full-version test has it only while
            // its steps run.
            Guide.SimulateTrialMode = !fullVersion;
            try
            {
                steps();
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // The save is deleted even when a step fails, so the next test finds none.
                game.Do(() => SaveGameComponent.DELETEGAME());
            }
        }

        /// <summary>What the player sees of a game: floor, player, items, monsters and the map, with its doors' facings.</summary>
        static string Seen(Main m)
        {
            Player p = m.player;
            // Cast on the two-dimensional tile array enumerates it row by row, writing each tile's
            // type, visibility and covering, so any changed tile changes the string.
            return string.Join("\n",
                "floor " + m.level.CURRENT_LEVEL + " at " + p.Position + " health " + p.CurHealth + "/" + p.MaxHealth + " gold " + p.Gold + " turns " + p.TotalTurns,
                "carried " + string.Join(",", p.ItemsCarried.Select(i => i.Name)),
                "wielded " + p.CurrentWeapon?.Name + ", worn " + p.CurrentArmor?.Name + ", rings " + string.Join(",", p.CurrentRings.Select(i => i.Name)),
                "monsters " + string.Join(",", m.staticMonsters.levelMonsters.Select(x => x.Name + x.position + x.CurHealth)),
                "items " + string.Join(",", m.staticItems.levelItems.Select(i => i.Name + i.position)),
                "stairs " + string.Join(",", m.level.staircases.Select(s => s.direction + "" + s.position)),
                "rooms " + m.level.rooms.Count + " doors " + m.level.doors.Count + " passages " + m.level.passages.Count,
                "door facings " + string.Join(",", m.level.doors.Select(d => d.dir)),
                "skeletons " + string.Join(",", m.level.skeletons.Select(s => s.MapPosition)),
                "tiles " + string.Concat(m.level.tiles.Cast<Tile>().Select(t => (int)t.tileType + (t.Visible ? "v" : "-") + (int)t.coveredBy)));
        }

        [Fact]
        public void SaveAndExitThenContinueBringsBackTheLevelAsItWas()
        {
            Run(true, () =>
            {
                StartPlaying();
                // Three right-and-down pairs make the saved state one reached by play rather than
                // the fresh start.
                for (int i = 0; i < 3; i++)
                {
                    game.Tap(GameHarness.Right);
                    game.Tap(GameHarness.Down);
                }
                string before = game.Do(() => Seen(Played()));
                game.Tap(GameHarness.Space);
                Choose("Save and Exit");
                // The first box asks for confirmation and the second reports the save, each
                // answered with A.
                Assert.StartsWith("Are you sure you want to quit?", Answer(GameHarness.Enter));
                Assert.Equal("Save completed!", Answer(GameHarness.Enter));
                Assert.True(File.Exists(Path.Combine(SaveFolder, "Playerplayer.xml")));
                // Leaving restarts the demo behind the main menu, so it is waited for again before
                // Continue.
                WaitForTheDemo();
                Choose(Continue);
                game.WaitFor(() => Played() != null, "the saved game");
                // The whole rendered state must match, including the map tiles and monster health.
                Assert.Equal(before, game.Do(() => Seen(Played())));
            });
        }

        [Fact]
        public void SaveAndExitWithNoStorageDeviceAsksForOneAndThenSaves()
        {
            Run(false, () =>
            {
                StartPlaying();
                // Clearing the private static device by reflection makes the save find no device.
                game.Do(() => typeof(StorageComponent).GetField("storageDevice", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null));
                game.Tap(GameHarness.Space);
                Choose("Save and Exit");
                Answer(GameHarness.Enter);
                // After the confirmation, the test expects the no-device message; answering it
                // leads to device selection and then to the completed save.
                Assert.Equal("You have not selected a storage device!", Answer(GameHarness.Enter));
                Assert.Equal("Save completed!", Answer(GameHarness.Enter));
                Assert.True(File.Exists(Path.Combine(SaveFolder, "Playerplayer.xml")));
            });
        }

        [Fact]
        public void ContinueInTrialOpensTheNagScreenInstead()
        {
            Run(false, () =>
            {
                ToMainMenuWithASave();
                Choose(Continue);
                game.WaitFor(() => game.Screens.GetScreens().Last() is BuyMeNagScreen, "the nag screen");
                // Read outside Do, this checks that the nag screen did not also mark the save to
                // load.
                Assert.False(SaveGameComponent.LoadGameOnStart);
            });
        }

        [Fact]
        public void ASaveThatFailsToLoadSendsThePlayerBackToTheMenuWithTheError()
        {
            Run(true, () =>
            {
                ToMainMenuWithASave();
                // An unclosed element makes the save unreadable, so loading fails.
                File.WriteAllText(Path.Combine(SaveFolder, "Playerplayer.xml"), "<Player>");
                Choose(Continue);
                Assert.Equal("There was an error loading the saved game.", Answer(GameHarness.Enter));
                Assert.NotNull(game.Screen<MainMenuScreen>());
                Assert.Null(game.Do(() => Played()));
            });
        }

        [Fact]
        public void ForfeitAndDeathLeaveNoSaveAndNoContinue()
        {
            Run(true, () =>
            {
                StartPlaying();
                // Saving first gives Forfeit a file to remove.
                game.Do(() => SaveGameComponent.SAVEGAME());
                game.Tap(GameHarness.Space);
                Choose("Forfeit Game");
                Answer(GameHarness.Enter);
                game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MainMenuScreen), "the main menu");
                // The Player* pattern matches any file whose name starts with Player, the save
                // included.
                Assert.Empty(Directory.GetFiles(SaveFolder, "Player*"));
                Assert.False(game.Do(() => MainMenuOffersContinue()));

                ToMainMenuWithASave();
                Choose(Continue);
                game.WaitFor(() => Played() != null, "the saved game");
                // Setting health to zero lets the game's own update bring on death, within the
                // 20-second wait below.
                game.Do(() => Played().player.CurHealth = 0);
                game.WaitFor(() => game.Screens.GetScreens().Any(s => s is DeathScreen), "death", 20);
                Assert.Empty(Directory.GetFiles(SaveFolder, "Player*"));
                game.ResetToMainMenu();
                // Ten frames give the new menu time to look for a save before the assert that it
                // offers no Continue.
                game.Frames(10);
                Assert.False(game.Do(() => MainMenuOffersContinue()));
            });
        }

        [Fact]
        public void BeginWithASaveAsksFirst()
        {
            Run(false, () =>
            {
                ToMainMenuWithASave();
                Choose("Start a new Adventure");
                // Escape declines the warning, so no game may start.
                Assert.StartsWith("You have a previous adventure in progress!", Answer(GameHarness.Escape));
                Assert.Null(game.Do(() => Played()));
                Choose("Start a new Adventure");
                Answer(GameHarness.Enter);
                // A message box also counts as the new adventure beginning, so the test does not
                // depend on which of these screens appears first.
                game.WaitFor(() => game.Screens.GetScreens().Any(s => s is CharacterCreationScreen || s is LoadingScreen
                    || (s is MessageBoxScreen && s.ScreenState == ScreenState.Active)), "the new adventure to begin");
            });
        }
    }
}
