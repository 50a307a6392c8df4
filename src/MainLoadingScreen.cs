/*
 * Runs startup work in stages chosen by elapsed time: once Time passes 1000 it makes the avatar
 * picture, and past 3500 with the guide closed it asks for a storage device if none is set. At
 * least 1500 Millisecs after that request, with the guide closed, it loads settings and content on
 * a pool thread. About 50 after the thread finishes, it turns Control updates back on and moves to
 * the main menu through LoadingScreen. Flags carry each stage to the next across Update calls and
 * the worker thread. Meanwhile Draw spins a texture above the loading text.
 */
using System;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace rogue
{
    class MainLoadingScreen : GameScreen
    {
        /// <summary>
        /// Set for a single Update when the worker has finished, so that the screen change further
        /// down runs only once.
        /// </summary>
        bool loadingdone = false;
        bool tookAvatar = false;
        bool avatarFinished = false;
        bool loadedGameStuff = false;
        /// <summary>
        /// Set once in the one-time block and cleared as soon as the worker is queued, so the
        /// loading work is queued only once.
        /// </summary>
        bool waitingForStorageSelection = false;
        int TimeSinceRequestedStorageDevice = 0;
        int TimeSinceFinishedStorage = 0;
        /// <summary>
        /// Written by the pool thread and read by Update on the game thread.
        /// </summary>
        bool FinishedStorage = false;

        float rot = 0;

        TimeSpan loadAnimationTimer;

        public MainLoadingScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(1.0);
            this.TransitionOffTime = TimeSpan.FromSeconds(1.0);
            // Input handling stays off during loading and is turned back on just before the main
            // menu loads.
            Control.DoUpdate = false;
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        private int Time
        {
            // Environment.TickCount minus TimeSinceStart, compared against 1000 and 3500 below.
            get { return Environment.TickCount - this.TimeSinceStart; }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!tookAvatar)
            {
                // Runs once; tookAvatar blocks any repeat on later frames.
                if (Time > 1000)
                {
                    tookAvatar = true;
                    AvatarPictureTaker.CreateAvatar();
                    avatarFinished = true;
                }
            }

            if (!loadedGameStuff)
            {
                // Also waits while the system guide overlay is open.
                if (Time > 3500 && !Guide.IsVisible)
                {
                    // Set before trying selection so this block runs only once, and the content
                    // loads whether selection is needed, done already or throws.
                    loadedGameStuff = true;
                    waitingForStorageSelection = true;
                    TimeSinceRequestedStorageDevice = Millisecs;

                    StorageDeviceState storageState = StorageComponent.GetStorageState();

                    // Selection starts only when no device is set; any other state skips it, and
                    // an exception from the call is ignored.
                    if (storageState == StorageDeviceState.IsNull)
                    {
                        try
                        {
                            StorageComponent.BeginStorageDeviceSelection();
                        }
                        catch { }
                    }
                }
            }

            // The guide must be closed when the 1500 delay has run out, so a selection dialog
            // opened above delays loading until it is dismissed.
            if (waitingForStorageSelection && Guide.IsVisible == false && Millisecs > TimeSinceRequestedStorageDevice + 1500)
            {
                waitingForStorageSelection = false;

                // Runs on a pool thread. Control and ColorPref load here, after a storage device
                // may have been chosen. Player.Load comes first: ColorPref.Load refreshes the
                // player's font, which needs the content Player.Load hands over.
                ThreadPool.QueueUserWorkItem((a) =>
                {
                    Player.Load(Content);
                    Control.Load();
                    ColorPref.Load();
                    SoundComponent.StartMusic(GameMusic.Menu);
                    GameAdv.Load(Content);
                    InstructionManualScreen.Load(Content);
                    RadialMoveMenu.Load(Content);
                    StaticItems.LoadContent(Content);
                    HowToPlayScreen.LoadStaticContent(Content, this.ScreenManager.GraphicsDevice.Viewport, this.ScreenManager.GraphicsDevice);
                    MessageBoxScreen.Load(Content);
                    VignetteManager.Load(Content, this.ScreenManager.SpriteBatch);

                    FinishedStorage = true;
                    TimeSinceRequestedStorageDevice = Millisecs;
                    TimeSinceFinishedStorage = Millisecs;
                });
            }

            // Adds a 50 wait after the worker reports completion before the screen changes.
            if (FinishedStorage && Millisecs > TimeSinceFinishedStorage + 50)
            {
                loadingdone = true;
                FinishedStorage = false;
            }

            if (loadingdone)
            {
                Control.DoUpdate = true;
                loadingdone = false;

                // Hands control to LoadingScreen with a new MainMenuScreen; loadingdone was
                // cleared just above, so this runs once.
                LoadingScreen.Load(this.ScreenManager, true, this.ControllingPlayer, new MainMenuScreen());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch sb = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.Font;
            
            string Txt = Resources.Loading;
            
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(Txt);
            Vector2 textPosition = (viewportSize - textSize) / 2f;
            // Alpha follows TransitionAlpha, so both the text and the spinner fade with the screen
            // transitions.
            Color color = new Color(255, 255, 255, this.TransitionAlpha);

            loadAnimationTimer += gameTime.ElapsedGameTime;

            // Radians passed to Draw, growing 5 per second. It is kept below a full turn, so the
            // wrap does not jump.
            rot = (float)(loadAnimationTimer.TotalSeconds * 5 % MathHelper.TwoPi);

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Text is centered horizontally at y=550; the texture below is placed at the
            // title-safe center x, y=350, and turns about its own middle. For example, after 2
            // seconds rot is 10 mod 2π, about 3.72 radians.
            sb.DrawString(font, Txt, new Vector2(textPosition.X, 550), color);
            sb.Draw(
                BackgroundASCIIFireworksScreen.backgroundTexture,
                new Vector2(viewport.TitleSafeArea.Center.X, 350),
                null,
                color,
                rot,
                new Vector2(BackgroundASCIIFireworksScreen.backgroundTexture.Width / 2, BackgroundASCIIFireworksScreen.backgroundTexture.Height / 2),
                1.0f,
                SpriteEffects.None,
                0f);

            sb.End();
        }
    }
}
