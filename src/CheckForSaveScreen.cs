/*
 * Checks for a saved game on a background thread while drawing a rotating "checking" box, then
 * hands the answer to the main menu. LoadContent starts a worker that runs CheckOperation, which
 * stores its result in shared fields. Update polls those fields about once per second and acts on
 * a finished result once. On success the result goes to MainMenuScreen.UpdateSaveGame and the
 * screen exits; on an exception a message box is shown, and the screen exits when that box is
 * accepted or cancelled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace rogue
{
    class CheckForSaveScreen : GameScreen
    {
        MainMenuScreen mainMenuScreen;
        Texture2D backTex;
        Thread checkingThread = null;
        volatile bool saveGameExists = false;
        volatile bool checkCompleted = false;
        /// <summary>
        /// Written only by the worker; Update reads it only after it has seen checkCompleted set.
        /// </summary>
        bool checkSucceeded = false;
        /// <summary>
        /// Together with timeSinceCheck, which holds the Millisecs value of the last poll, this
        /// limits Update to looking at the worker's result at most once every 1000 ms.
        /// </summary>
        TimeSpan checkInterval = TimeSpan.FromSeconds(1);
        int timeSinceCheck = 0;
        /// <summary>
        /// Becomes true the first time a finished result is seen, so the menu update or the message
        /// box happens only once.
        /// </summary>
        bool resultHandled = false;
        /// <summary>
        /// Rotation in radians of the spinning background sprite, advanced in Draw.
        /// </summary>
        float rot = 0;
        public CheckForSaveScreen(MainMenuScreen mms)
        {
            IsPopup = true;
            mainMenuScreen = mms;

        }

        public override void LoadContent()
        {
            base.LoadContent();

            backTex = BackgroundASCIIFireworksScreen.Gradient;
            // The thread is started on every LoadContent and is never joined. Update learns it has
            // finished from checkCompleted and from checkingThread being null.
            checkingThread = new Thread(new ThreadStart(CheckOperation));
            checkingThread.Start();
            
        }

        void CheckOperation()
        {
            // Starts as success; only an exception from SaveGameExists turns it false, and in that
            // case exists stays false.
            checkSucceeded = true;

            bool exists = false;
            try
            {
                exists = SaveGameComponent.SaveGameExists();
            }
            catch
            {
                checkSucceeded = false;
            }


            saveGameExists = exists;
            

            // checkCompleted is set before checkingThread is cleared, and Update needs both before
            // it reads the result.
            checkCompleted = true;

            checkingThread = null;

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!resultHandled)
            {
                // Example: with the last poll at 5000 ms, the next check happens on the first
                // Update after Millisecs passes 6000.
                if (Millisecs > timeSinceCheck + checkInterval.TotalMilliseconds)
                {
                    timeSinceCheck = Millisecs;
                    if (checkCompleted && checkingThread == null)
                    {
                        resultHandled = true;
                        if (checkSucceeded)
                        {
                            // Passes whether a save exists to the main menu before this screen
                            // leaves.
                            mainMenuScreen.UpdateSaveGame(saveGameExists);
                            ExitScreen();
                        }
                        else
                        {
                            MessageBoxScreen mb = new MessageBoxScreen("An error has occured. Please check your storage device.", "continue", "");
                            // Accept and cancel go to the same handler, so either choice closes
                            // this screen.
                            mb.Accepted += new EventHandler<PlayerIndexEventArgs>(mbs_Accepted);
                            mb.Cancelled += new EventHandler<PlayerIndexEventArgs>(mbs_Accepted);
                            ScreenManager.AddScreen(mb, Control.ControllingPlayer);
                          



                        }

                    }
                }

                

            }
            

        }

        void mbs_Accepted(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {

            base.Draw(gameTime);
            // The box is 400 by 240 pixels, centred on SafeRect.
            int w = 400;
            int h = 240;

            Rectangle messageBoxRectangle = new Rectangle(SafeRect.Center.X - (w / 2), SafeRect.Center.Y-(h/2), w, h);



                // Advances 0.1 radian per Draw call, so the spin speed follows the frame rate.
                rot += 0.1f;
            SpriteBatch.Begin();
            SpriteBatch.Draw(backTex,  messageBoxRectangle, Color.White);
            // Draws the background texture at half scale, rotated around its own centre (origin at
            // half width and half height), at the box's centre.
            SpriteBatch.Draw(BackgroundASCIIFireworksScreen.backgroundTexture, new Vector2(SafeRect.Center.X, messageBoxRectangle.Center.Y), null, Color.White, rot, new Vector2(BackgroundASCIIFireworksScreen.backgroundTexture.Width / 2, BackgroundASCIIFireworksScreen.backgroundTexture.Height / 2), 0.5f, SpriteEffects.None, 0);


            string m1 = "checking for saved game";
            string m2 = "Please do not remove\nthe storage device";

            // Each message is centred by subtracting half its measured width; m1 sits 20 px below
            // the box top and m2 60 px above its bottom.
            SpriteBatch.DrawString(ScreenManager.Font, m1, new Vector2(messageBoxRectangle.Center.X - ScreenManager.Font.MeasureString(m1).X / 2, messageBoxRectangle.Top + 20), Color.White);
            SpriteBatch.DrawString(ScreenManager.Font, m2, new Vector2(messageBoxRectangle.Center.X - ScreenManager.Font.MeasureString(m2).X / 2, messageBoxRectangle.Bottom - 60), Color.White);

            SpriteBatch.End();


            


        }
    }
}
