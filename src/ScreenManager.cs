using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Net;

namespace rogue
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Drawn in list order, so the last entry is the topmost screen.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// A reused scratch list, so Update does not allocate a copy every frame.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D blankTexture;

        /// <summary>
        /// Screens added before Initialize get their content from LoadContent below instead of from
        /// AddScreen.
        /// </summary>
        bool isInitialized;

        bool traceEnabled;

        public ButtonPromptsComponent buttonComponent;
        public SpriteFont toolTipFont;

        // options saving and loading containers
        public const string OptionsContainerPath = "Dungeon Adventure - Save Data";

        // generic storage container to be used for options
        public static List<int> Options = new List<int>();

        // save and load data flags
        public static bool WantToSave = false;
        public static bool WantToLoad = false;
        public static bool DontSave = false;

        #endregion

        #region Properties

        /// <summary>
        /// access to the spritebatch
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// access to the font
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the screen list is traced each update
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        /// <summary>
        /// Restarts every screen's TimeSinceStart at now, which reopens delays such as the nag
        /// screen's 500 ms input guard.
        /// </summary>
        public void ResetGameScreenTime()
        {
            foreach (GameScreen screen in screens)
                screen.TimeSinceStart = Environment.TickCount;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>("menufont");
            toolTipFont = content.Load<SpriteFont>("Fonts\\ToolTipFont");
            blankTexture = content.Load<Texture2D>("blank");

            // pass the graphics components on to the button prompts component
            buttonComponent.spriteBatch = spriteBatch;
            // buttonComponent must be assigned before content loads, or this throws.
            buttonComponent.safeRect = GraphicsDevice.Viewport.TitleSafeArea;

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive, no screen receives input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Popping from the end visits screens from topmost to bottom.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only screens transitioning on or active take input or cover later screens;
                // screens transitioning off or hidden do neither.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        // Only the first qualifying screen from the top gets HandleInput each
                        // frame.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            if (traceEnabled)
                TraceScreens();
        }

        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                // Enumerates the live list, so a screen's Draw must not add or remove screens.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // IsExiting is cleared so a screen that exited earlier can be added again.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                // LoadContent runs synchronously here; a slow load blocks the caller for its whole
                // duration.
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also removed from the pending list, so a screen removed mid-update is not updated
            // later in the same frame.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens.
        /// We return a copy rather than the real master list,
        /// because screens should only ever be added or removed
        /// using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // alpha is cast to byte, so values outside 0 to 255 wrap. Example: 256 becomes 0,
            // fully transparent.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (int)(byte)alpha));

            spriteBatch.End();
        }

        #endregion

        #region Options Saving & Loading

        /// <summary>
        /// Saves the current game options out to the storage device
        /// </summary>
        public static void SaveOptions()
        {
            // The device is the one StorageComponent already holds, so no selector is shown and
            // the callback runs at once.
            SaveOptionsCallback(null);
        }

        /// <summary>
        /// process the device selected for saving, and save the game
        /// </summary>
        private static void SaveOptionsCallback(IAsyncResult result)
        {
            // Writes only when storage reports Ready; otherwise nothing is saved and no error is
            // raised.
            if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
            {
                StorageDevice storageDevice = StorageComponent.GetStorageDevice();

                // Any storage or serialization exception is swallowed, so the caller gets no
                // signal that the save failed.
                try
                {
                    // Open a storage container.
                    using (StorageContainer container = storageDevice.OpenContainer(OptionsContainerPath))
                    {
                        // Get the path of the save game.
                        string filename = Path.Combine(container.Path, "options.xml");

                        // Open the file.
                        using (FileStream filestream = File.Create(filename))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(List<int>));
                            // Serialized as a List<int>; a reader must deserialize the same type.
                            serializer.Serialize(filestream, Options);
                        }
                        container.Dispose();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Loads the game options from storage
        /// </summary>
        public static void LoadOptions()
        {
            LoadOptionsCallback(null);
        }

        /// <summary>
        /// Load the game options after the storage device has been selected
        /// </summary>
        public static void LoadOptionsCallback(IAsyncResult result)
        {
            // Reads only when storage reports Ready and options.xml exists; otherwise Options
            // keeps its values and no error is raised.
            if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
            {
                try
                {
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer(OptionsContainerPath))
                    {
                        string filename = Path.Combine(container.Path, "options.xml");

                        if (File.Exists(filename))
                        {
                            using (FileStream filestream = File.OpenRead(filename))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(List<int>));
                                Options = (List<int>)serializer.Deserialize(filestream);
                            }
                        }
                    }
                }
                catch { }
            }
        }

        #endregion
    }
}
