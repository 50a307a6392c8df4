/*
 * Shows a purchase screen listing what the full game unlocks, with button prompts for buying or
 * leaving. Once half a second has passed, held A or X starts a purchase for the controlling player
 * and B quits the game. As soon as the guide stops reporting trial mode, the screen hands over to
 * a loading screen that opens the background and the main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace rogue
{
    class BuyMeExitScreen : GameScreen
    {
        public override void LoadContent()
        {
            base.LoadContent();
            // Both prompts go to the shared button component when content loads, anchored to
            // opposite bottom corners with the same 40 by 40 offset.
            ScreenManager.buttonComponent.AddPrompt("x", "Buy now!", new Vector2(40f, 40f), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("b", "exit", new Vector2(40f, 40f), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // Input is ignored until Environment.TickCount passes TimeSinceStart by 500 ms, so
                // a button still down from the previous screen does nothing here.
                if (Environment.TickCount >= TimeSinceStart + 500)
                {
                    if (Control.Input.buttondown_A || Control.Input.buttondown_X)
                    {
                        BuyMeComponent.BeginPurchase(Control.ControllingPlayer);
                    }

                    // This is checked on every update rather than only after a press, so the
                    // switch to the main menu happens whenever trial mode ends, including after a
                    // purchase completes.
                    if (!Guide.IsTrialMode)
                    {
                        LoadingScreen.Load(ScreenManager, false, Control.ControllingPlayer,
                            new BackgroundScreen(), new MainMenuScreen());
                    }


                    if (Control.Input.buttonhit_B)
                    {
                        ScreenManager.Game.Exit();
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Every element is tinted with the screen's Alpha, so the whole page fades with the
            // screen's transition.
            Color color = new Color(Color.White, Alpha);
            string mess1 = "Purchase the full version to unlock:";
            SpriteBatch.DrawString(ScreenManager.Font, mess1, new Vector2(SafeRect.Center.X - ScreenManager.Font.MeasureString(mess1).X / 2, SafeRect.Top + 50), color);
            SpriteBatch.Draw(BackgroundASCIIFireworksScreen.backgroundTexture, new Vector2(SafeRect.Left + 50, SafeRect.Center.Y - BackgroundASCIIFireworksScreen.backgroundTexture.Height / 2), color);
            SpriteBatch.DrawString(ScreenManager.Font,
                "* continue playing for as long as you want\n" +
                "* save and resume games\n" +
                "* use your Avatar as a playable character\n" +
                "* Awardments\n" +
                "* compete on the Global Scoreboard\n" +
                "* infinite dungeons, and endless adventures!", 
                new Vector2(SafeRect.Left + 250, SafeRect.Top + 200), color);
            SpriteBatch.End();
        }



    }
}
