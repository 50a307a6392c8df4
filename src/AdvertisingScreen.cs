/*
 * Pages through the entries in GameAdv.Games, showing one game's box art, title, description and
 * bullet points at a time. LoadContent takes shared fonts from GameAdv and registers two button
 * prompts. Update moves the current index with the left stick, wrapping at both ends, and closes
 * the screen on A, B or select. Draw renders the entry at that index plus a position counter, so
 * curScreen is the state the two share.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace rogue
{
    class AdvertisingScreen : GameScreen
    {
        /// <summary>
        /// Index into GameAdv.Games of the entry on screen, kept within 0 to Count - 1 by Update.
        /// </summary>
        int curScreen = 0;

        SpriteFont font;
        SpriteFont bulletFont;

        public AdvertisingScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            font = GameAdv.Font;
            bulletFont = GameAdv.BulletFont;

            this.ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Next / Previous", new Vector2(40, 40), font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            this.ScreenManager.buttonComponent.AddPrompt("b", "Back", new Vector2(40, 40),  font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Velocity is set on the frame of a push and then at the menu repeat rate while the
            // stick is held, so each push steps one entry.
            if (Control.Input.Velocity.X > 0) curScreen++;
            if (Control.Input.Velocity.X < 0) curScreen--;
            // Wraps both ways: with 3 games, stepping right from 2 gives 3, which resets to 0, and
            // stepping left from 0 gives -1, which becomes 2.
            if (curScreen > GameAdv.Games.Count - 1) curScreen = 0;
            if (curScreen < 0) curScreen = GameAdv.Games.Count - 1;

            if (Control.Input.buttonhit_A || Control.Input.buttonhit_B || Control.Input.buttonhit_select)
            {
                ExitScreen();
                // Removes the prompts added in LoadContent, so they don't stay on screen after
                // this one closes.
                this.ScreenManager.buttonComponent.ReleasePrompts();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            GameAdv game = GameAdv.Games[curScreen];
            // TransitionAlpha fades everything drawn here together during the half-second
            // transitions.
            Color color = new Color(Color.White, TransitionAlpha);

            if (game != null )
            {
                Rectangle sr = SafeRect;
                // Centers the box art vertically in the safe area, and the bullet points start at
                // the same height beside it.
                int ypos = sr.Center.Y - game.boxart.Height / 2;
                SpriteBatch.Draw(game.boxart, new Vector2(SafeRect.Left, ypos), color);
                SpriteBatch.DrawString(font, game.title, new Vector2(SafeRect.Center.X - font.MeasureString(game.title).X / 2, SafeRect.Top), color);
                SpriteBatch.DrawString(font, game.description, new Vector2(SafeRect.Center.X - font.MeasureString(game.description).X / 2, SafeRect.Top + 60), color);

                int element = 0;
                foreach (string bp in game.bulletpoints)
                {
                    int lines = bp.Split('\n').Length;
                    SpriteBatch.DrawString(bulletFont, bp, new Vector2(SafeRect.Left + game.boxart.Width + 50, ypos + (element * bulletFont.LineSpacing)), color);
                    // Each bullet takes its own line count plus one blank line, so a two-line
                    // bullet at ypos pushes the next one to ypos + 3 * LineSpacing.
                    element += lines + 1;
                }
            }

            // Shows a 1-based position, so index 0 of 3 games reads "1/3".
            SpriteBatch.DrawString(this.ScreenManager.Font, (curScreen+1).ToString() +"/" + GameAdv.Games.Count.ToString(), new Vector2(SafeRect.Center.X -10, SafeRect.Bottom - 30), color);
            SpriteBatch.End();
        }
    }
}
