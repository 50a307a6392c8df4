using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    class InstructionManualScreen : GameScreen
    {
        #region Static Methods
        static List<Texture2D> screens = null;

        /// <summary>
        /// Load the textures for this screen.
        /// </summary>
        /// <param name="Content"></param>
        public static void Load(ContentManager Content)
        {
            // The list is left empty here, so Count is 0 unless pages are added elsewhere.
            screens = new List<Texture2D>();
        }
        #endregion

        #region Field/Properties/Constructors
        int Selection = 0;

        /// <summary>
        /// Constructs the screen as a popup.
        /// </summary>
        public InstructionManualScreen()
        {
            // As a popup, the screens beneath it stay drawn.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the required textures.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            Selection = 0;
        }

        /// <summary>
        /// Pages through the screens with the input and exits on A or B.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime,
            bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Input is ignored for the first 500 ms so a press that opened the screen does not
            // page or close it at once.
            if (IsActive && Environment.TickCount >= TimeSinceStart + 500)
            {

                if (Control.Input.Velocity.X > 0) { Selection++; }
                if (Control.Input.Velocity.X < 0) { Selection--; }

                if (Control.Input.buttonhit_A || Control.Input.buttonhit_B)
                {
                    ExitScreen();
                }
                // Clamp the page to 0..Count-1; with no pages this gives -1 and then 0.
                if (Selection > screens.Count - 1) { Selection = screens.Count - 1; }
                if (Selection < 0) { Selection = 0; }
            }
        }

        /// <summary>
        /// Draw the textures and strings associated with this screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Begin the drawing sequence.
            SpriteBatch.Begin();

            // Figure the scale of the page.
            Vector2 Scale = new Vector2(screens[Selection].Width * 1.3f, screens[Selection].Height * 1.3f);

            // Draw the page.
            SpriteBatch.Draw(screens[Selection],
                new Rectangle((int)(SafeRect.Center.X - Scale.X / 2), (int)(SafeRect.Center.Y - Scale.Y / 2), (int)Scale.X, (int)Scale.Y), GetColor(Color.White));

            // Page counter shown one-based, e.g. "2/5".
            string s = (Selection + 1) + "/" + screens.Count;

            SpriteBatch.DrawString(ScreenManager.Font, s,
                new Vector2(SafeRect.Center.X -
                ScreenManager.Font.MeasureString(s).X / 2,
                SafeRect.Top), GetColor(Color.White));

            // End the sequence.
            SpriteBatch.End();
        }
        #endregion

    }
}
