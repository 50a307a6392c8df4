using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace rogue.Tests
{
    /// <summary>
    /// Runs the real game (NetworkStateManagementGame) on a thread of its own for the whole test
    /// run, under Xvfb. Tests run code on the game's thread between frames, wait for the game to
    /// reach a state, and press keys through SDL's event queue as the keyboard would.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        public NetworkStateManagementGame Game { get; private set; }
        public string DataFolder { get; }

        readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        readonly Thread thread;
        Exception failure;

        public GameHarness()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "da-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);

            var created = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Game = new NetworkStateManagementGame();
                    Game.Components.Add(new Driver(this));
                    created.Set();
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                    created.Set();
                }
            });
            thread.Start();
            created.Wait();
        }

        /// <summary>
        /// Runs f on the game's thread before the next frame's update and returns its result.
        /// </summary>
        public T Do<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Enqueue(() =>
            {
                try { result = f(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            while (!done.Wait(50))
                if (failure != null || !thread.IsAlive)
                    throw new Exception("the game stopped", failure);
            if (error != null)
                throw new Exception("failed on the game thread", error);
            return result;
        }

        public void Do(Action a)
        {
            Do(() => { a(); return true; });
        }

        /// <summary>
        /// Waits, frame by frame, until the condition holds on the game's thread.
        /// </summary>
        public void WaitFor(Func<bool> condition, string what, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Do(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("timed out waiting for " + what + "; screens: " + ScreenNames());
                Thread.Sleep(50);
            }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Do(() => true);
        }

        public ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().First(); }
        }

        /// <summary>
        /// A menu's entries, which MenuScreen keeps to itself.
        /// </summary>
        internal static List<MenuEntry> Entries(MenuScreen menu)
        {
            return ((IList<MenuEntry>)typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(menu)).ToList();
        }

        /// <summary>
        /// Highlights the menu's entry of that text, as moving the cursor to it would.
        /// </summary>
        internal static void Select(MenuScreen menu, string text)
        {
            typeof(MenuScreen).GetProperty("SelectedEntry", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(menu, Entries(menu).FindIndex(e => e.Text == text));
        }

        public T Screen<T>() where T : GameScreen
        {
            return Do(() => Screens.GetScreens().OfType<T>().LastOrDefault());
        }

        public string ScreenNames()
        {
            return Do(() => string.Join(", ", Screens.GetScreens().Select(s => s.GetType().Name)));
        }

        /// <summary>
        /// Holds a key for a few frames, through SDL's event queue as a real key press.
        /// </summary>
        public void Press(int sdlKeycode, int frames = 6)
        {
            PushKey(0x300, sdlKeycode);
            Frames(frames);
            PushKey(0x301, sdlKeycode);
            Frames(3);
        }

        public const int Enter = 13, Escape = 27, Space = 32, Tab = 9, KeyX = 'x', KeyY = 'y';
        public const int Right = 0x4000004F, Left = 0x40000050, Down = 0x40000051, Up = 0x40000052;
        public const int PageUp = 0x4000004B, PageDown = 0x4000004E;

        internal unsafe void PushKey(uint type, int keycode)
        {
            IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl")
                .GetField("NativeLibrary", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(null);
            var push = (delegate* unmanaged[Cdecl]<byte*, int>)NativeLibrary.GetExport(sdl, "SDL_PushEvent");
            byte* ev = stackalloc byte[56];
            for (int i = 0; i < 56; i++) ev[i] = 0;
            *(uint*)ev = type;
            ev[12] = (byte)(type == 0x300 ? 1 : 0);
            *(int*)(ev + 20) = keycode;
            push(ev);
        }

        /// <summary>
        /// Brings the game past the splash and PRESS START to the main menu, as a player does.
        /// </summary>
        public void ToMainMenu()
        {
            WaitFor(() => Screens.GetScreens().Any(s => s is ChooseControllerScreen || s is MainMenuScreen),
                    "PRESS START or the main menu");
            // PRESS START takes presses only once it has been shown for a moment.
            for (int i = 0; i < 20 && Screen<ChooseControllerScreen>() != null; i++)
                Press(Space);
            WaitFor(() => Screens.GetScreens().Any(s => s is MainMenuScreen), "the main menu", 120);
            reachedMainMenu = true;
        }

        bool reachedMainMenu;

        /// <summary>
        /// Ends whatever is on screen and shows the main menu with a new demo, so a test starts
        /// from a known place whatever ran before it.
        /// </summary>
        public void ResetToMainMenu()
        {
            // Past the start screens once, a test may have left any screen up, a game included.
            if (!reachedMainMenu)
                ToMainMenu();
            Do(() =>
            {
                foreach (GameScreen s in Screens.GetScreens())
                    Screens.RemoveScreen(s);
                GameplayScreen.Kill();
                LoadingScreen.Load(Screens, false, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen());
            });
            WaitFor(() => Screens.GetScreens().Any(s => s is MainMenuScreen), "the main menu");
        }

        public void Dispose()
        {
            if (thread.IsAlive)
            {
                work.Enqueue(() => Game.Exit());
                thread.Join(TimeSpan.FromSeconds(20));
            }
        }

        /// <summary>
        /// Runs the queued test actions at the start of each frame.
        /// </summary>
        class Driver : GameComponent
        {
            readonly GameHarness harness;

            public Driver(GameHarness h) : base(h.Game)
            {
                harness = h;
                UpdateOrder = int.MinValue;
            }

            public override void Update(GameTime gameTime)
            {
                Action a;
                while (harness.work.TryDequeue(out a))
                    a();
            }
        }

        /// <summary>
        /// Holds a key until the game shows it took the press, then lets go: a slow frame rate
        /// can neither drop the press nor hold it into a button's repeat.
        /// </summary>
        public void PressUntil(int sdlKeycode, Func<bool> taken, string what)
        {
            PushKey(0x300, sdlKeycode);
            try
            {
                WaitFor(taken, what);
            }
            finally
            {
                PushKey(0x301, sdlKeycode);
                Frames(3);
            }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameHarness>
    {
    }

    /// <summary>
    /// Key presses that last one read of the keyboard whatever the frame rate: a key held over
    /// frames that run late repeats (the game repeats a held input after half a second), and a
    /// press and release read together are lost.
    /// </summary>
    public static class GameHarnessKeys
    {
        /// <summary>
        /// Presses a key, while holding another key if held is not 0 (X for a dash, a direction for
        /// a sure move), and returns once the game has acted on it.
        /// </summary>
        public static void Tap(this GameHarness game, int sdlKeycode, int held = 0)
        {
            if (held != 0)
                Push(game, held, 0x300u);
            KeyRelease release = game.Do(() => new KeyRelease(game, sdlKeycode));
            game.PushKey(0x300, sdlKeycode);
            game.WaitFor(() => release.Done && PressedKeys() == (held != 0 ? 1 : 0), "the key press");
            game.Do(() => game.Game.Components.Remove(release));
            if (held != 0)
                Push(game, held, 0x301u);
            game.Frames(1);
        }

        static void Push(GameHarness game, int sdlKeycode, uint type)
        {
            int before = game.Do(PressedKeys);
            game.PushKey(type, sdlKeycode);
            game.WaitFor(() => PressedKeys() != before, "the key");
        }

        static int PressedKeys()
        {
            return Microsoft.Xna.Framework.Input.Keyboard.GetState().GetPressedKeyCount();
        }

        /// <summary>
        /// Releases the key in the first update that reads it down; the release is read at the
        /// next poll of the keyboard.
        /// </summary>
        class KeyRelease : GameComponent
        {
            readonly GameHarness game;
            readonly int key, before;
            public bool Done;

            public KeyRelease(GameHarness game, int key) : base(game.Game)
            {
                this.game = game;
                this.key = key;
                before = PressedKeys();
                UpdateOrder = int.MinValue;
                game.Game.Components.Add(this);
            }

            public override void Update(GameTime gameTime)
            {
                if (!Done && PressedKeys() > before)
                {
                    game.PushKey(0x301, key);
                    Done = true;
                }
            }
        }
    }
}
