/*
 * Shows a popup in trial mode offering the full version, with A to start a purchase and B to close
 * it. Update ignores input for the first half second, then sends A to BuyMeComponent.BeginPurchase
 * and closes the screen on B. Once Guide reports the game is no longer in trial mode, the screen
 * closes and raises OnPurchase. Draw sizes a box around the message and centres it in SafeRect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace rogue
{
    class BuyMeNagScreen : GameScreen
    {
        /// <summary>
        /// These textures are not loaded here; LoadContent takes the ones already held in static
        /// fields of other components.
        /// </summary>
        Texture2D gradient;
        Texture2D buttonA, buttonB;

        /// <summary>
        /// Draw sizes the box from the second line of this text (index 1 after splitting on
        /// newlines), so that line sets the box width.
        /// </summary>
        String msg = "Purchase the full version for\n"
            + "* continue playing for as long as you want\n"
            + "* save and resume games\n"
            + "* use your Avatar as a playable character\n"
            + "* Awardments\n"
            + "* compete on the Global Scoreboard\n"
            + "* infinite dungeons, and endless adventures!";

        /// <summary>
        /// Raised with null event args from Update when Guide stops reporting trial mode.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> OnPurchase;

        public BuyMeNagScreen()
        {
            // As a popup, this screen does not tell the screens below it that they are covered.
            // The zero transition times make it appear and vanish at once.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            gradient = BackgroundASCIIFireworksScreen.Gradient;
            buttonA = ButtonPromptsComponent.xboxButtonA;
            buttonB = ButtonPromptsComponent.xboxButtonB;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // TimeSinceStart is in Environment.TickCount milliseconds, so presses are ignored for
            // 500 ms. This keeps the press that opened the popup from also buying or cancelling.
            if (IsActive && Environment.TickCount >= TimeSinceStart + 500)
            {

                GamePadState padstate = GamePad.GetState((PlayerIndex)ControllingPlayer);

                if (Control.Input.buttonhit_A)
                {
                    BuyMeComponent.BeginPurchase((PlayerIndex)ControllingPlayer);
                }

                if (Control.Input.buttonhit_B)
                {
                    ExitScreen();
                }
            }

            // This check runs every update, even when the screen is not active, so a purchase that
            // finishes while another screen has focus still closes it.
            if (!Guide.IsTrialMode)
            {
                ExitScreen();

                if(OnPurchase != null)
                    OnPurchase(this, null);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            int rectWidth = (int)ScreenManager.Font.MeasureString(msg.Split('\n')[1]).X + 100;
            int rectHeight = ScreenManager.Font.LineSpacing * 10;

            Rectangle rect = new Rectangle(SafeRect.Center.X - (rectWidth / 2),
                                           SafeRect.Center.Y - (rectHeight / 2),
                                           rectWidth,
                                           rectHeight);

            SpriteBatch.Begin();
            SpriteBatch.Draw(gradient, rect, Color.White);
            SpriteBatch.DrawString(ScreenManager.Font, msg, new Vector2(rect.Left + 50, rect.Top), Color.White);
            // The two 40 px button icons sit 80 and 40 px above the box bottom. Each label starts
            // 5 px lower and 50 px to the right of its icon.
            SpriteBatch.Draw(buttonA, new Rectangle(rect.Left + 50, rect.Bottom - 80, 40, 40), Color.White);
            SpriteBatch.DrawString(ScreenManager.Font, "Buy now!", new Vector2(rect.Left + 100, rect.Bottom - 75), Color.White);
            SpriteBatch.Draw(buttonB, new Rectangle(rect.Left + 50, rect.Bottom - 40, 40, 40), Color.White);
            SpriteBatch.DrawString(ScreenManager.Font, "cancel", new Vector2(rect.Left + 100, rect.Bottom - 35), Color.White);
            SpriteBatch.End();
        }
    }
}
