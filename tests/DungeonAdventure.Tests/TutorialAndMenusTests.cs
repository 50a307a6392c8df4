using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace rogue.Tests
{
    /// <summary>
    /// The tutorial, the attract demo, the menus and their trial gates, Tell a Friend, the pause
    /// menu and the crash screen, run through the main menu as a player runs them.
    /// </summary>
    [Collection("game")]
    public class TutorialAndMenusTests
    {
        readonly GameHarness game;

        public TutorialAndMenusTests(GameHarness harness)
        {
            game = harness;
        }

        /// <summary>
        /// A fresh main menu that takes input. Entries are counted from the bottom (Exit is 1),
        /// which a Continue entry at the top does not move.
        /// </summary>
        void ToMenu()
        {
            game.ResetToMainMenu();
            game.Frames(3);
            game.WaitFor(() => !game.Screens.GetScreens().Any(s => s is SaveGameScreen), "the save check");
        }

        void Choose(int fromBottom)
        {
            for (int i = 0; i < fromBottom; i++)
                game.Tap(GameHarness.Up);
            game.Tap(GameHarness.Enter);
        }

        bool Showing<T>() where T : GameScreen
        {
            return game.Screens.GetScreens().Any(s => s is T && !s.IsExiting);
        }

        Main StartTutorial()
        {
            ToMenu();
            Choose(8);
            game.WaitFor(() => game.Screens.GetScreens().OfType<GameplayScreen>()
                .Any(g => g.FinishedLoading && g.main.TutorialMode), "the tutorial");
            Main main = game.Do(() => game.Screens.GetScreens().OfType<GameplayScreen>().Last().main);
            game.WaitFor(() => Showing<TutorialMessageScreen>(), "the welcome");
            CloseTutorialMessages();
            return main;
        }

        /// <summary>
        /// Ends whatever runs with a new main menu, so the next test's ResetToMainMenu finds one.
        /// </summary>
        void LoadMainMenu()
        {
            game.Do(() => LoadingScreen.Load(game.Screens, false, Microsoft.Xna.Framework.PlayerIndex.One,
                                             new BackgroundScreen(), new MainMenuScreen()));
            game.WaitFor(() => Showing<MainMenuScreen>(), "the main menu");
        }

        void CloseTutorialMessages()
        {
            for (int i = 0; i < 20 && game.Do(() => Showing<TutorialMessageScreen>()); i++)
                game.Tap(GameHarness.Enter);
        }

        [Fact]
        public void TheTutorialAdvancesWhenThePlayerWalksIntoTheNextRoom()
        {
            Main main = StartTutorial();
            try
            {
                Assert.Empty(main.staticMonsters.levelMonsters);

                // Room A's door is three rows down; room B begins past x = 30.
                for (int i = 0; i < 3; i++)
                    game.Tap(GameHarness.Down);
                for (int i = 0; i < 30 && game.Do(() => main.player.Position.X <= 30); i++)
                    game.Tap(GameHarness.Right);

                // The bat to fight comes with the next lesson.
                game.WaitFor(() => Showing<TutorialMessageScreen>(), "the next lesson");
                Assert.Single(main.staticMonsters.levelMonsters);
            }
            finally
            {
                LoadMainMenu();
            }
        }

        [Fact]
        public void ATutorialMessageShowsItsContinuePromptInsideTheBox()
        {
            ToMenu();
            Choose(8);
            game.WaitFor(() => Showing<TutorialMessageScreen>(), "the welcome");
            try
            {
                TutorialMessageScreen message = game.Screen<TutorialMessageScreen>();
                // Draws the message alone and counts lit pixels in the right half of the box,
                // between its first lines and the A button.
                int lit = game.Do(() =>
                {
                    GraphicsDevice device = game.Game.GraphicsDevice;
                    Rectangle safe = message.SafeRect;
                    using (var target = new RenderTarget2D(device, safe.Right, safe.Bottom))
                    {
                        device.SetRenderTarget(target);
                        device.Clear(Color.Black);
                        message.Draw(new GameTime());
                        device.SetRenderTarget(null);
                        Color[] pixels = new Color[safe.Right * safe.Bottom];
                        target.GetData(pixels);
                        int count = 0;
                        for (int y = safe.Center.Y + 100 + 3 * game.Screens.Font.LineSpacing; y < safe.Bottom - 50; y++)
                            for (int x = safe.Center.X; x < safe.Right - 10; x++)
                                if (pixels[y * safe.Right + x].R > 128)
                                    count++;
                        return count;
                    }
                });
                Assert.True(lit > 0, "no continue prompt in the box");
            }
            finally
            {
                CloseTutorialMessages();
                LoadMainMenu();
            }
        }

        [Fact]
        public void TheDemoGoesFullScreenWhenIdleAndInputBringsTheMenuBack()
        {
            ToMenu();
            game.WaitFor(() => !Showing<MainMenuScreen>() && game.Screens.GetScreens()
                .OfType<GameplayScreen>().Any(g => g.IsFullScreen), "the full-screen demo", 40);

            game.Tap(GameHarness.Escape);
            game.WaitFor(() => Showing<MainMenuScreen>(), "the main menu");
        }

        [Fact]
        public void ControlsCreditsAndMoreGamesOpenFromTheMenuAndClose()
        {
            ToMenu();
            Choose(10);
            game.WaitFor(() => Showing<HowToPlayScreen>(), "the controls");
            Thread.Sleep(600);
            game.Tap(GameHarness.Escape);
            game.WaitFor(() => !Showing<HowToPlayScreen>() && Showing<MainMenuScreen>(), "the menu after the controls");

            for (int i = 0; i < 7; i++)
                game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => Showing<CreditScreen>(), "the credits");
            Thread.Sleep(600);
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => !Showing<CreditScreen>(), "the credits to close");

            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => Showing<AdvertisingScreen>(), "more games");
            game.Tap(GameHarness.Escape);
            game.WaitFor(() => !Showing<AdvertisingScreen>() && Showing<MainMenuScreen>(), "the menu after more games");
        }

        [Fact]
        public void TheTrialGatesHoldAndExitInTrialShowsThePurchaseScreen()
        {
            ToMenu();
            Choose(7);
            game.WaitFor(() => Showing<BuyMeNagScreen>(), "the nag screen for the scoreboard");
            Assert.False(game.Do(() => Showing<HighScoreScreen>()));
            Thread.Sleep(600);
            game.Tap(GameHarness.Escape);
            game.WaitFor(() => !Showing<BuyMeNagScreen>(), "the nag screen to close");

            // From Top Adventurers (7th from the bottom) down to Exit.
            for (int i = 0; i < 6; i++)
                game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => Showing<MessageBoxScreen>(), "the exit confirmation");
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => Showing<BuyMeExitScreen>(), "the purchase screen");
            Assert.True(Guide.IsTrialMode);

            // B there would quit the shared game.
            LoadMainMenu();
        }

        [Fact]
        public void TellAFriendStartsItsPromptFromTheMenu()
        {
            ToMenu();
            game.Do(() => TellAFriend.tafc.Message = "");
            Choose(4);
            game.WaitFor(() => TellAFriend.tafc.Message.Contains("Dungeon Adventure"), "the Tell a Friend prompt");
        }

        [Fact]
        public void StartPausesTheTutorialAndExitLeavesToTheMainMenu()
        {
            StartTutorial();
            game.Tap(GameHarness.Space);
            game.WaitFor(() => Showing<PauseMenuScreen>(), "the pause menu");

            // Up from Resume wraps to Unlock Full Version, then Exit.
            Choose(2);
            game.WaitFor(() => Showing<MessageBoxScreen>(), "the quit confirmation");
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => Showing<MainMenuScreen>() && !game.Screens.GetScreens()
                .OfType<GameplayScreen>().Any(g => g.main != null && g.main.TutorialMode), "the main menu");
        }

        /// <summary>
        /// A CrashDebugGame is a second Game, which cannot run beside the shared one, so the game
        /// runs in a process of its own from a copy that lacks a font it loads at start. The crash
        /// screen must then keep the process alive, waiting for Back.
        /// </summary>
        [Fact]
        public void AnExceptionEscapingTheGameLeavesTheCrashScreenWaitingForBack()
        {
            string from = AppContext.BaseDirectory;
            string copy = Path.Combine(game.DataFolder, "crash");
            // Copied, not linked, so the game takes the copy's folder for its content.
            Directory.CreateDirectory(copy);
            foreach (string name in new[] { "DungeonAdventure.dll", "DungeonAdventure.deps.json", "DungeonAdventure.runtimeconfig.json" })
                File.Copy(Path.Combine(from, name), Path.Combine(copy, name), true);
            Link(from, copy, "Content/Fonts/CharacterFont.xnb");

            var start = new ProcessStartInfo("dotnet", "DungeonAdventure.dll")
            {
                WorkingDirectory = copy,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(start))
            {
                try
                {
                    // The level loader reports "starting..." as the game loads its content.
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("starting"))
                    {
                    }
                    Assert.NotNull(line);
                    Assert.False(process.WaitForExit(8000), "the crash screen closed without Back");
                }
                finally
                {
                    process.Kill(true);
                    process.WaitForExit();
                }
            }

            // The crash screen's window took the keyboard focus; give it back to the shared game.
            game.Do(() => FocusWindow(game.Game.Window.Handle));
            game.WaitFor(() => game.Game.IsActive, "the game window to have the focus again");
        }

        static unsafe void FocusWindow(IntPtr window)
        {
            IntPtr sdl = (IntPtr)typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Sdl")
                .GetField("NativeLibrary", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(null);
            var focus = (delegate* unmanaged[Cdecl]<IntPtr, int>)NativeLibrary.GetExport(sdl, "SDL_SetWindowInputFocus");
            focus(window);
        }

        /// <summary>
        /// Links every file and folder of from into to, except leaveOut (a path under from).
        /// </summary>
        static void Link(string from, string to, string leaveOut)
        {
            Directory.CreateDirectory(to);
            foreach (string entry in Directory.GetFileSystemEntries(from))
            {
                string name = Path.GetFileName(entry);
                string target = Path.Combine(to, name);
                if (leaveOut.StartsWith(name + "/"))
                    Link(entry, target, leaveOut.Substring(name.Length + 1));
                else if (name != leaveOut && !File.Exists(target))
                    File.CreateSymbolicLink(target, entry);
            }
        }
    }
}
