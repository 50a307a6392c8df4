/*
 * Shows the title screen and waits for any of the four gamepads to press Start or A, then makes
 * that pad the controlling player and hands off to a MainLoadingScreen through LoadingScreen.Load.
 * LoadContent pushes a separate fireworks background screen and loads the title font. Update polls
 * the pads only once 250 ms have passed since TimeSinceStart and sets exit on the first press. A
 * later Update starts loading exactly once, guarded by loadingStarted. Draw centres the title and
 * prompt and turns the prompt red once a pad has been chosen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace rogue
{
        internal class ChooseControllerScreen : GameScreen
        {
            SpriteFont splshfont;
            bool exit;
            bool loadingStarted;

            public ChooseControllerScreen()
            {
                
                // Zero transition times make the screen appear and leave with no fade.
                TransitionOnTime = TimeSpan.FromSeconds(0);
                TransitionOffTime = TimeSpan.FromSeconds(0);
            }

            public override void LoadContent()
            {
                base.LoadContent();
                ScreenManager.AddScreen(new BackgroundASCIIFireworksScreen(), null);
                splshfont = Content.Load<SpriteFont>(@"Fonts\SplashScreenFont");
            }

            public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (IsActive)
                {
                    // Both sides are millisecond tick counts. If TimeSinceStart is 10000, input is
                    // ignored until the tick count reaches 10250, so a button held when the screen
                    // opens is not taken at once.
                    if (Environment.TickCount >= TimeSinceStart + 250)
                    {
                        // loadingStarted ensures the loading screen is started only once after a
                        // controller is chosen.
                        if (exit && !loadingStarted)
                        {
                            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new MainLoadingScreen());
                            loadingStarted = true;
                        }
                        if (!exit)
                        {
                            // Covers pads One through Four (0 to 3). Control.ControllingPlayer is
                            // pointed at each pad before Control.Update, so Control reads that
                            // pad. Because of the return, the lowest-numbered pad wins when
                            // several press in the same frame.
                            for (PlayerIndex i = 0; i <= PlayerIndex.Three; i += 1)
                            {
                                Control.ControllingPlayer = i;
                                Control.Update();
                                if (GamePad.GetState(i).IsButtonDown(Buttons.Start) || GamePad.GetState(i).IsButtonDown(Buttons.A))
                                {
                                    SoundComponent.PlaySound(GameSound.MenuSelection);
                                    Control.ControllingPlayer = i;
                                    ControllingPlayer = i;
                                    exit = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            public override void Draw(GameTime gameTime)
            {
                base.Draw(gameTime);

                SpriteBatch.Begin();

                String title = "DUNGEON ADVENTURE";

                String pStart = "PRESS START";

                SpriteFont fon = splshfont;
                Color col = Color.White;
                SpriteBatch.DrawString(fon, title, new Vector2(SafeRect.Center.X - fon.MeasureString(title).X / 2, SafeRect.Center.Y - 50), col);

                if (exit)
                    col = Color.Red;

                fon = ScreenManager.Font;
                SpriteBatch.DrawString(fon, pStart, new Vector2(SafeRect.Center.X - fon.MeasureString(pStart).X / 2, SafeRect.Bottom - 50), col);

                SpriteBatch.End();
            }

        }

    
}
