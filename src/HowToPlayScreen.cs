/*
 * Shows three pages of control help: a gamepad diagram drawn by a shared HowToPlay object, and two
 * keyboard pages, each made of a base texture with a pulsing overlay on top. LoadStaticContent
 * must run before any instance draws, because it fills the static textures and the HowToPlay
 * object that Draw reads. LoadContent picks the starting page from the current controlling device.
 * After a half-second delay, Update steps the page with the horizontal stick, wrapping at both
 * ends, and exits on A, B or select. Draw advances a fade value each frame, then draws the page,
 * an "n/3" counter and the device name.
 */
namespace rogue
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class HowToPlayScreen : GameScreen
    {
        #region Fields

        static HowToPlay howToPlay;
        /// <summary>
        /// Holds Environment.TickCount at construction; Update ignores all input until 500 ms have
        /// passed since then.
        /// </summary>
        int TimeSinceStart;

        /// <summary>
        /// Page index: 0 is the gamepad page, 1 is the keyboard page and 2 is the ChatPad page;
        /// Update's wrap keeps it within 0..2.
        /// </summary>
        int curScreen;

        /// <summary>
        /// Page 1 draws keyboard1 as its base and keyboard1_1 as its pulsing overlay; page 2 uses
        /// keyboard2 and keyboard2_1 the same way.
        /// </summary>
        static Microsoft.Xna.Framework.Graphics.Texture2D keyboard1;
        static Microsoft.Xna.Framework.Graphics.Texture2D keyboard1_1;

        static Microsoft.Xna.Framework.Graphics.Texture2D keyboard2;
        static Microsoft.Xna.Framework.Graphics.Texture2D keyboard2_1;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public HowToPlayScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.75);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.75);
            this.TimeSinceStart = Environment.TickCount;
        }

        #endregion

        #region Load/Unload/Update/Draw

        public override void LoadContent()
        {
            base.LoadContent();
            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Prior / Next Screen", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("b", "Back", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.ReleasePrompts();
            // If the device matches none of these cases, curScreen keeps its default of 0 and the
            // gamepad page is shown.
            switch (Control.CurrentControllingDevice)
            {
                case ControllingDevice.GamePad:
                    curScreen = 0;
                    break;
                case ControllingDevice.USBKeyboard:
                    curScreen = 1;
                    break;
                case ControllingDevice.ChatPad:
                    curScreen = 2;
                    break;
            }
        }

        public static void LoadStaticContent(
            Microsoft.Xna.Framework.Content.ContentManager Content,
            Microsoft.Xna.Framework.Graphics.Viewport viewport,
            Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice)
        {
            // Static and shared by every instance; the label strings set below are what the
            // gamepad page shows beside each button.
            howToPlay = new HowToPlay(Content, viewport, graphicsDevice);
            howToPlay.AButtonText = "Wait / Confirm";
            howToPlay.LeftThumbStickText = "Move";
            howToPlay.DPadText = "Move";
            howToPlay.StartButtonText = "Pause Menu";
            howToPlay.RightThumbStickText = "Zoom";
            howToPlay.XButtonText = "Dash";
            howToPlay.BButtonText = "Sure-Move / Back";
            howToPlay.RightShoulderText = "Inventory";
            howToPlay.LeftShoulderText = "Use Stairs";
            howToPlay.BackButtonText = "Map";

            keyboard1 = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("keyboard1_prompts1_1");
            keyboard1_1 = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("keyboard1_prompts1_2");

            keyboard2 = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("keyboard1_prompts2_1");
            keyboard2_1 = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("keyboard1_prompts2_2");
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            // The loop stops at the first MainMenuScreen, so the menu prompts are added at most
            // once even if several menus are on the stack.
            foreach (GameScreen gs in ScreenManager.GetScreens())
            {
                if (gs is MainMenuScreen)
                {
                    MainMenuScreen.AddButtonPrompts(this.ScreenManager);
                    break;
                }
            }
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (Environment.TickCount > this.TimeSinceStart + 500)
            {
                GamePadState gps = GamePad.GetState(this.ControllingPlayer.Value);

                // ExitScreen doesn't return from Update, so the paging checks below still run in
                // the same frame.
                if (Control.Input.buttonhit_A || Control.Input.buttonhit_B || Control.Input.buttonhit_select)
                {
                    ScreenManager.buttonComponent.ReleasePrompts();
                    ExitScreen();
                }

                // The page moves by one on each Update call in which X is nonzero, so a stick held
                // to one side keeps cycling the pages.
                if (Control.Input.Velocity.X < 0)
                {
                    curScreen--;
                }
                if (Control.Input.Velocity.X > 0)
                {
                    curScreen++;
                }

                // Wraps both ways: stepping left from page 0 gives -1, which becomes 2; stepping
                // right from page 2 gives 3, which becomes 0.
                if (curScreen < 0) 
                {
                    curScreen = 2;
                }
                if (curScreen > 2)
                {
                    curScreen = 0;
                }
            }
        }
        /// <summary>
        /// curAlpha falls from 1 in steps of 0.03 per Draw call until it passes 0, then rises until
        /// it passes 1; alphaDir is true while it is rising.
        /// </summary>
        float curAlpha = 1f;
        bool alphaDir;

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (alphaDir)
            {
                curAlpha += 0.03f;
            }
            else
            {
                curAlpha -= 0.03f;
            }
            // Direction flips only after the value overshoots, so curAlpha ranges slightly beyond
            // 0..1, for example from -0.02 to 1.03.
            if (curAlpha > 1f)
            {
                alphaDir = false;
            }
            if (curAlpha < 0)
            {
                alphaDir = true;
            }

            // The overlay is 0.3 brighter than the base cycle, so it pulses from about 0.3 to 1.3
            // before GetAlpha is applied.
            float overlayAlpha = curAlpha + .3f;
            base.Draw(gameTime);
             this.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            string numberText;
            switch (curScreen)
            {
                case 0:
                    // TransitionAlpha is divided by 255 before being passed to the gamepad
                    // diagram.
                    howToPlay.Draw(this.ScreenManager.SpriteBatch, TransitionAlpha / 255f);
                    break;
                case 1:
                    // All four keyboard textures are placed at the same point, centred using
                    // keyboard1's width and height, so each overlay lands exactly over its base.
                    SpriteBatch.Draw(keyboard1, new Vector2(SafeRect.Center.X - keyboard1.Width / 2, SafeRect.Center.Y - keyboard1.Height / 2), GetColor(Color.White));
                    SpriteBatch.Draw(keyboard1_1, new Vector2(SafeRect.Center.X - keyboard1.Width / 2, SafeRect.Center.Y - keyboard1.Height / 2), new Color(Color.White, GetAlpha(overlayAlpha)));
                    break;
                    
                case 2:
                    SpriteBatch.Draw(keyboard2, new Vector2(SafeRect.Center.X - keyboard1.Width / 2, SafeRect.Center.Y - keyboard1.Height / 2), GetColor(Color.White));
                    SpriteBatch.Draw(keyboard2_1, new Vector2(SafeRect.Center.X - keyboard1.Width / 2, SafeRect.Center.Y - keyboard1.Height / 2), new Color(Color.White, GetAlpha(overlayAlpha)));
                    break;
            }
            // The page counter is one-based, e.g. curScreen 2 gives "3/3"; it is centred by
            // subtracting half its measured width and drawn 40 pixels above the safe area's
            // bottom.
            numberText = (curScreen + 1) + "/3";
            this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.Font, numberText, new Vector2(
                SafeRect.Center.X - this.ScreenManager.Font.MeasureString(numberText).X / 2,
                SafeRect.Bottom - 40), GetColor(Color.White));
            // numberText is reused for the device name, which is centred the same way at the top
            // of the safe area.
            switch (curScreen)
            {
                case 0:
                    numberText = "GamePad";
                    break;
                case 1:
                    numberText = "Keyboard";
                    break;
                case 2:
                    numberText = "ChatPad";
                    break;
            }
            this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.Font, numberText, new Vector2(
                SafeRect.Center.X - this.ScreenManager.Font.MeasureString(numberText).X / 2,
                SafeRect.Top), GetColor(Color.White));
            this.ScreenManager.SpriteBatch.End();
        }

        #endregion
    }
}
