/*
 * Shows a popup that runs a save callback on a thread-pool thread while it draws a spinning
 * animation and two lines of text. Update starts the work shortly after the screen opens, then
 * polls two volatile flags the worker sets. Depending on success and on the show flags, it either
 * opens a message box whose dismissal fires the complete or fail callback, or fires the callback
 * directly and exits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Threading;

namespace rogue
{
    internal class SaveGameScreen : GameScreen
    {
        /// <summary>
        /// Chains to the three-callback constructor first, then overrides the default texts and
        /// show flags.
        /// </summary>
        public SaveGameScreen(EventHandler SaveOperation, EventHandler CompleteOperation, EventHandler FailOperation, string successMessage, string failMessage, bool showSuccess, bool showFailure, string topMessage, string messageText)
            : this(SaveOperation, CompleteOperation, FailOperation)
        {
            ShowSuccess = showSuccess;
            ShowFail = showFailure;
            SuccessMessage = successMessage;
            FailMessage = failMessage;
            TopMessageText = topMessage;
            MessageText = messageText;
        }
        private string SuccessMessage = "Save completed!";
        private string FailMessage = "An error has occured. Please try saving again.";
        private string TopMessageText = "Saving...";
        private string MessageText = "Please do not remove\n the storage device";
        private bool ShowSuccess = true;
        private bool ShowFail = true;
        private Texture2D backTex;
        private event EventHandler saveOperation;
        private event EventHandler completeOperation;
        private event EventHandler failOperation;
        public SaveGameScreen(EventHandler SaveOperation, EventHandler CompleteOperation, EventHandler FailOperation)
        {
            saveOperation = SaveOperation;
            completeOperation = CompleteOperation;
            failOperation = FailOperation;
            IsPopup = true;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            backTex = BackgroundASCIIFireworksScreen.Gradient;
        }

        /// <summary>
        /// Written by the worker thread and read by Update on the game thread, hence volatile.
        /// </summary>
        private volatile bool saveCompleted;
        private volatile bool saveSucessful;
        private bool checkSucessful;
        int timeSinceCheck = Environment.TickCount;
        TimeSpan checkInterval = TimeSpan.FromSeconds(0.1);
        private bool startedThread;
        void SaveOperation(object state)
        {
            // Success is assumed up front; any exception from the callback is caught and turns it
            // false.
            saveSucessful = true;
            try
            {
                if (saveOperation != null)
                    saveOperation(this, null);
            }
            catch
            {
                saveSucessful = false;
            }
            // Set last, so once Update sees saveCompleted, saveSucessful already holds its final
            // value.
            saveCompleted = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The thread starts once Millisecs runs more than 80 past TimeSinceStart, and only
            // once.
            if (!startedThread && Millisecs > TimeSinceStart + 80)
            {
                startedThread = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(SaveOperation));
                timeSinceCheck = Millisecs;
            }

            // Polling waits at least checkInterval (100 ms) between checks. It stops after
            // checkSucessful is set, so the outcome is handled only once.
            if (startedThread && !checkSucessful && Millisecs > timeSinceCheck + checkInterval.TotalMilliseconds)
            {
                timeSinceCheck = Millisecs;

                if (saveCompleted)
                {
                    checkSucessful = true;
                    if (saveSucessful)
                    {
                        if (ShowSuccess)
                        {
                            // This screen exits at once, but completeOperation runs only when the
                            // player accepts the box.
                            MessageBoxScreen mbs = new MessageBoxScreen(SuccessMessage, "continue", "");
                            mbs.Accepted += delegate
                            {
                                if (completeOperation != null)
                                    completeOperation(this, null);
                            };
                            ScreenManager.AddScreen(mbs, Control.ControllingPlayer);
                            ExitScreen();
                        }
                        else
                        {
                            if (completeOperation != null)
                                completeOperation(this, null);
                            ExitScreen();
                        }
                    }
                    else
                    {
                        // Both Accepted and Cancelled route to mbs_Accepted, so the fail callback
                        // runs and this screen exits however the box is dismissed. Without the
                        // box, the screen exits without calling failOperation.
                        if (ShowFail)
                        {
                            MessageBoxScreen mbs = new MessageBoxScreen(FailMessage, "back", "");
                            mbs.Accepted += new EventHandler<PlayerIndexEventArgs>(mbs_Accepted);
                            mbs.Cancelled += new EventHandler<PlayerIndexEventArgs>(mbs_Accepted);

                            ScreenManager.AddScreen(mbs, Control.ControllingPlayer);
                        }
                        else
                            ExitScreen();
                    }
                }
            }
        }

        void mbs_Accepted(object sender, PlayerIndexEventArgs e)
        {
            if (failOperation != null)
                failOperation(this, null);
            ExitScreen();
        }

        TimeSpan LoadAnimationTimer = TimeSpan.Zero;
        float rot;
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            int popwidth = 400;
            int popheight = 240;
            // A 400 by 240 panel centred on SafeRect.
            Rectangle popup = new Rectangle(SafeRect.Center.X - popwidth / 2, SafeRect.Center.Y - popheight / 2, popwidth, popheight);
            LoadAnimationTimer+=gameTime.ElapsedGameTime;
            // The rotation grows by 5 for each second of accumulated draw time and is wrapped by
            // the modulo.
            rot = (float)(LoadAnimationTimer.TotalSeconds*5) % 360f;

            SpriteBatch.Begin();
            SpriteBatch.Draw(backTex, popup, Color.White);
            // Draws the background texture at half scale, spinning about its own centre at the
            // panel's centre.
            SpriteBatch.Draw(BackgroundASCIIFireworksScreen.backgroundTexture, new Vector2(SafeRect.Center.X,popup.Center.Y), null, Color.White, rot, new Vector2(BackgroundASCIIFireworksScreen.backgroundTexture.Width/2, BackgroundASCIIFireworksScreen.backgroundTexture.Height / 2), .5f, SpriteEffects.None, 0f);
            // Each line is centred horizontally by subtracting half its measured width from the
            // panel centre.
            SpriteBatch.DrawString(ScreenManager.Font, TopMessageText, new Vector2(popup.Center.X - ScreenManager.Font.MeasureString(TopMessageText).X / 2, popup.Top + 20), Color.White);
            SpriteBatch.DrawString(ScreenManager.Font, MessageText, new Vector2(popup.Center.X - ScreenManager.Font.MeasureString(MessageText).X / 2, popup.Bottom - 60), Color.White);

            SpriteBatch.End();
        }
    }
}
