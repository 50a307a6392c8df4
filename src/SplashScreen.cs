/*
 * Shows one centred yellow string on black and counts active updates. A press of A, B, X, Y or
 * Start on any of the four pads, or more than 300 counted updates, exits the screen and loads the
 * controller selection screen. Buttons are polled directly in Update, not through HandleInput. The
 * second constructor makes a screen that starts exiting at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using rogue;


namespace rogue
{
    /// <summary>
    /// Shows the studio name until a button is pressed or enough
    /// frames have passed, then moves on to controller selection.
    /// </summary>
    class SplashScreen : GameScreen
    {
        private ContentManager content;
        private SpriteFont font;
        private SpriteBatch spriteBatch;
        int TimeSinceStart;
        bool GoAway;
        int ticks;

        public SplashScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
            TimeSinceStart = Environment.TickCount;
        }

        /// <summary>
        /// Sets a one-second transition off and calls ExitScreen straight away, so this screen
        /// leaves without waiting for input.
        /// </summary>
        public SplashScreen(bool goAwayNow)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(1);
            GoAway = true;
            ExitScreen();
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            font = content.Load<SpriteFont>(@"Fonts\SplashScreenFont");
            // Resets the game's elapsed time so the font load is not counted as one long frame.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // ticks only grows in updates where IsActive is true, so the timeout pauses while
                // another screen has focus.
                ticks++;
                bool go = false;
                // Polls all four controllers.
                for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; ++player)
                {
                    GamePadState state = GamePad.GetState(player);
                    if (state.IsButtonDown(Buttons.A) ||
                          state.IsButtonDown(Buttons.B) ||
                          state.IsButtonDown(Buttons.Y) ||
                          state.IsButtonDown(Buttons.X) ||
                          state.IsButtonDown(Buttons.Start)
                        )
                    {
                        go = true;
                    }
                }
                // The timeout fires on the 301st active update, about five seconds at 60 updates
                // per second.
                if (ticks > 300)
                {
                    go = true;
                }

                if (go)
                {
                    this.ExitScreen();
                    LoadingScreen.Load(ScreenManager, false, null, new ChooseControllerScreen());
                }
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Only the null check is done here; buttons are read in Update.
            if (input == null)
                throw new ArgumentNullException("input");

        }


        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                               Color.Black, 0, 0);

            Rectangle safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin();

            string s = "RenneTia";
            // Centres the text in the safe area: x = X + Width / 2 - textWidth / 2, with Width / 2
            // an integer division. Example: X 64, width 1152 and text 200 wide gives 540.
            sb.DrawString(this.font, s, new Vector2((safeRect.Width / 2) - (font.MeasureString(s).X / 2) + safeRect.X,
                (safeRect.Height / 2) + safeRect.Y - (font.MeasureString(s).Y / 2)), Color.Yellow);

            sb.End();
        }


    }
}
