using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace rogue
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next is transitioning on, but for larger transitions that can take a
    /// longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        /// <summary>
        /// The thread, event, device, session and message display are only set up when
        /// loadingIsSlow; otherwise backgroundThread stays null and Update skips all thread
        /// handling.
        /// </summary>
        System.Threading.Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;
        GraphicsDevice graphicsDevice;
        NetworkSession networkSession;
        IMessageDisplay messageDisplay;
        GameTime loadStartTime;

        TimeSpan loadAnimationTimer;

        float rot;

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                                                        GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);

            if (loadingIsSlow)
            {
                backgroundThread = new System.Threading.Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                graphicsDevice = screenManager.GraphicsDevice;

                IServiceProvider serviceProvider = screenManager.Game.Services;

                // GetService returns null when nothing is registered; UpdateNetworkSession treats
                // null as no session.
                networkSession = (NetworkSession)serviceProvider.GetService(typeof(NetworkSession));

                messageDisplay = (IMessageDisplay)serviceProvider.GetService(typeof(IMessageDisplay));
            }
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                // Existing screens only begin transitioning off here. The loading screen waits
                // until it is the only screen left before loading.
                screen.ExitScreen();
            }
            {
                // Create and activate the loading screen.
                LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);

                screenManager.AddScreen(loadingScreen, controllingPlayer);
            }
        }

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // The thread must start before the target screens are added, because AddScreen
                // runs their LoadContent synchronously on this thread.
                if (backgroundThread != null)
                {
                    // Captured so the background thread's GameTime continues from the main clock.
                    loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // tell the background thread to exit
                if (backgroundThread != null)
                {
                    // Set makes the worker's WaitOne return true and end its loop. Join then
                    // blocks until the current frame finishes, so no background draw or session
                    // update overlaps the main thread afterwards.
                    backgroundThreadExit.Set();

                    backgroundThread.Join();
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the  game timing mechanism that we have just finished a very
                // long  frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // Set here and read by the next Update, so at least one frame has been drawn
                // without the old screens before loading starts.
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;
                string message = rogue.Resources.Loading;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                Vector2 textPosition = (viewportSize - textSize) / 2;

                Color color = new Color(255, 255, 255, TransitionAlpha);

                loadAnimationTimer += gameTime.ElapsedGameTime;

                // Adds 5 dots per second, cycling through 0 to 9. Example: 1.3 s gives 6 dots; 2.0
                // s gives 0.
                int count = ((int)(loadAnimationTimer.TotalSeconds * 5.0d) % 10);
                message += new string('.', count);

                //animation
                rot = ((float)(loadAnimationTimer.TotalSeconds * 5.0d) % 360);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                spriteBatch.DrawString(font, message, new Vector2(textPosition.X, 550), color);
                spriteBatch.Draw(BackgroundASCIIFireworksScreen.backgroundTexture,
                                    new Vector2(viewport.TitleSafeArea.Center.X, 350),
                                    null,
                                    color,
                                    rot, new Vector2(BackgroundASCIIFireworksScreen.backgroundTexture.Width / 2,
                                                BackgroundASCIIFireworksScreen.backgroundTexture.Height / 2),
                                                1.0f,
                                                new SpriteEffects(),
                                                0.0f);
                //end animation
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Background Thread for loading and drawing animations
        /// </summary>
        private void BackgroundWorkerThread()
        {
            long previousTicks = Stopwatch.GetTimestamp();


            // Runs roughly 30 times a second. WaitOne returns true once the exit event is set.
            while (!backgroundThreadExit.WaitOne(33, false))
            {
                GameTime gameTime = GetGameTime(ref previousTicks);

                DrawLoadAnimation(gameTime);

                UpdateNetworkSession();
            }
        }

        /// <summary>
        /// retrieve the game time from the stopwatch timer
        /// </summary>
        private GameTime GetGameTime(ref long previousTicks)
        {
            long currentTicks = Stopwatch.GetTimestamp();
            long elapsedTicks = currentTicks - previousTicks;
            previousTicks = currentTicks;

            // Converts Stopwatch ticks to TimeSpan ticks. Example: Frequency 3,000,000 and 99,000
            // elapsed ticks gives 330,000 ticks, which is 33 ms.
            TimeSpan elapsedTime = TimeSpan.FromTicks(elapsedTicks * TimeSpan.TicksPerSecond /
                                                        Stopwatch.Frequency);


            // The total times are loadStartTime plus only the latest interval. The animation still
            // advances because Draw accumulates ElapsedGameTime into loadAnimationTimer.
            return new GameTime(loadStartTime.TotalGameTime + elapsedTime, elapsedTime);
        }

        /// <summary>
        /// draw the loading animation in the background thread
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawLoadAnimation(GameTime gameTime)
        {
            // Once device access has failed, graphicsDevice is null and the thread stops drawing
            // for the rest of the load.
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
                return;

            // try drawing the loading animation
            try
            {
                graphicsDevice.Clear(Color.Black);

                // This is the same Draw the main thread uses. loadingIsSlow is always true here
                // because the thread only exists in that case.
                Draw(gameTime);

                if (messageDisplay != null)
                {
                    messageDisplay.Update(gameTime);
                    messageDisplay.Draw(gameTime);
                }

                graphicsDevice.Present();
            }
            // catch the cross thread exception that will occur when accessing the graphics device
            catch
            {
                graphicsDevice = null;
            }
        }

        /// <summary>
        /// Update the network session, on the background loading thread
        /// </summary>
        private void UpdateNetworkSession()
        {
            // networkSession is null when no session was registered or after an update threw;
            // ended sessions are skipped.
            if (networkSession == null ||
                networkSession.SessionState == NetworkSessionState.Ended)
                return;

            try
            {
                // update the network session
                networkSession.Update();
            }
            // ignore exceptions thrown from out of sync network session
            // main thread can end session right as we're updating
            catch { networkSession = null; }
        }
    }
}
