/*
 * Shows a popup box in the lower part of the safe area that types out a word-wrapped message one
 * character at a time with a print sound, and closes it on the A button. The constructor wraps the
 * text once. Update copies characters from the wrapped message into curMes, and Draw paints only
 * curMes. A first A press while text is still typing speeds up the reveal; a second press, or any
 * press after the text is complete, closes the box. Closing raises onExit before ExitScreen.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace rogue
{
    class TutorialMessageScreen : GameScreen
    {
        const int max_line_char_length = 55;

        string message;
        Texture2D buttonA;

        /// <summary>
        /// Greedy word wrap at 55 characters: each word is appended with a trailing space until the
        /// current line plus the next word would exceed 55, and then the line is ended with a
        /// newline. With a 50-character line and a 6-character word, 56 &gt; 55, so the break comes
        /// before the word.
        /// </summary>
        public TutorialMessageScreen(string message)
        {
            IsPopup = true;
            this.message = message;
            IsPopup = true;
            TransitionOffTime = TimeSpan.FromSeconds(0.1);
            string msg = string.Empty;
            string line = string.Empty;
            string[] words = message.Split(' ');
            foreach (var item in words)
            {
                if (line.Length + item.Length > max_line_char_length)
                {
                    msg += line + "\n";
                    line = item + " ";
                }
                else
                {
                    line += item + " ";
                }
            }
            msg += line;
            this.message = msg;
        }

        /// <summary>
        /// Builds the message as the single-argument constructor does, then subscribes e so it runs
        /// when the message closes.
        /// </summary>
        public TutorialMessageScreen(string message, EventHandler e)
            : this(message)
        {
            onExit += e;
        }


        public override void LoadContent()
        {
            base.LoadContent();
            buttonA = Content.Load<Texture2D>("xboxControllerButtonA");
        }

        int lastCharTime = 0;
        int curChr = 0;

        string curMes = string.Empty;
        /// <summary>
        /// Milliseconds between revealed characters: 50 at first, lowered to 10 by the first A
        /// press.
        /// </summary>
        int chrSpeed = 50;
        string continueText = "continue";
        /// <summary>
        /// Counts A presses made while text is still typing.
        /// </summary>
        int state = 0;
        int charsSinceSound = 0;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                if (curChr < message.Length)
                {
                    if (Millisecs > lastCharTime + chrSpeed)
                    {
                        lastCharTime = Millisecs;

                        // At normal speed every character plays the print sound. At fast speed
                        // charsSinceSound lets only every second character play it, so the sound
                        // does not fire every 10 ms.
                        if (chrSpeed == 50)
                        {
                            SoundComponent.PlaySound(GameSound.TextPrint);
                        }
                        else
                        {
                            charsSinceSound++;
                            if (charsSinceSound > 1)
                            {
                                SoundComponent.PlaySound(GameSound.TextPrint);
                                charsSinceSound = 0;
                            }
                        }

                        curMes += message[curChr];
                        curChr++;
                    }
                }

                // Comparing with LastInput counts only the update where A goes down, not a held
                // button.
                if (Control.Input.buttondown_A && !Control.LastInput.buttondown_A)
                {
                    if (curMes.Length < message.Length)
                    {
                        state++;
                        if (state == 1)
                            chrSpeed = 10;
                        else
                            exit();
                    }
                    else
                    {
                        exit();
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed handlers run before ExitScreen is called.
        /// </summary>
        void exit()
        {
            if (exitHandlers != null)
            {
                exitHandlers(this, EventArgs.Empty);
            }
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The box spans the safe area's width, from 100 pixels below its centre down to its
            // bottom.
            Rectangle rect = new Rectangle(SafeRect.Left, SafeRect.Center.Y + 100, SafeRect.Width, SafeRect.Bottom - (SafeRect.Center.Y + 100));

            Color txtCol = Color.White;


            SpriteBatch.Begin();
            DrawOutlinedBox(SpriteBatch, Blank, rect, 2, 4, Color.Black, Color.White);

            SpriteBatch.DrawString(ScreenManager.Font, curMes, new Vector2(rect.Left + 10, rect.Top + 10), txtCol);
            // The continue label is right-aligned 10 pixels in and sits one line above the
            // 40-pixel A icon in the bottom-right corner.
            SpriteBatch.DrawString(ScreenManager.Font, continueText, new Vector2(rect.Right - 10 - ScreenManager.Font.MeasureString(continueText).X, rect.Bottom - 50 - ScreenManager.Font.LineSpacing), txtCol);
            SpriteBatch.Draw(buttonA, new Rectangle(rect.Right - 50, rect.Bottom - 50, 40, 40), txtCol);

            SpriteBatch.End();
        }




        #region Event Stuff
        private event EventHandler exitHandlers;
        /// <summary>
        /// Custom accessors forward to the private exitHandlers event, which exit() invokes. Both
        /// accessors are synchronized, so adding and removing lock on the instance.
        /// </summary>
        public event EventHandler onExit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                exitHandlers += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                exitHandlers -= value;
            }
        }

        #endregion
    }
}
