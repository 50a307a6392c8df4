using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace NetworkStateManagement
{
    class Helpers
    {
        static Random rand = new Random();

        /// <summary>
        /// randomly returns an int between the 2 passed in ints, inclusive
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int RandomNumber(int min, int max)
        {
            // One Random serves every call, so calls close together still differ.
            // Next excludes its upper bound, so max + 1 makes max itself reachable. For example,
            // (1, 6) yields 1 to 6.
            return rand.Next(min, max + 1);
        }

        #region Logging
        /// <summary>
        /// discards the message
        /// </summary>
        /// <param name="a_string"></param>
        public static void Log(string a_string)
        {
        }

        /// <summary>
        /// converts to string before output
        /// </summary>
        /// <param name="a_int"></param>
        public static void Log(int a_int)
        {
            // This goes to the string overload, which discards the message.
            Log(Convert.ToString(a_int));
        }
        #endregion

        #region UI
        /// <summary>
        /// writes text to the screen
        /// </summary>
        /// <param name="font"></param>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <param name="color"></param>
        /// <param name="spriteBatch"></param>
        public static void DrawStrokedString(SpriteFont textFont, string textString, Vector2 textPosition, Color textColor, SpriteBatch spriteBatch)
        {
            // this method passes defaults to the 7-var method, which is what actually draws
            DrawStrokedString(textString, textPosition, textColor, Color.Black, 1f, textFont, spriteBatch);
        }

        /// <summary>
        /// Eight outline copies are drawn first, one step of strokeWidth out in every direction,
        /// then the fill on top. With width 1 at (130,100), the copies cover 129–131 by 99–101.
        /// </summary>
        public static void DrawStrokedString(string textString, Vector2 textPosition, Color textColor, Color strokeColor, float strokeWidth, SpriteFont textFont, SpriteBatch spriteBatch)
        {
            //command: Call this to draw a string onto the screen in a specified location that will be rendered
            //to the back buffer
            //Draw a string with a stroke around it
            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + -1.0f * strokeWidth, textPosition.Y + -1.0f * strokeWidth), strokeColor);
            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + 0.0f * strokeWidth, textPosition.Y + -1.0f * strokeWidth), strokeColor);
            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + 1.0f * strokeWidth, textPosition.Y + -1.0f * strokeWidth), strokeColor);

            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + 1.0f * strokeWidth, textPosition.Y + 0.0f * strokeWidth), strokeColor);
            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + 1.0f * strokeWidth, textPosition.Y + 1.0f * strokeWidth), strokeColor);

            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + 0.0f * strokeWidth, textPosition.Y + 1.0f * strokeWidth), strokeColor);
            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + -1.0f * strokeWidth, textPosition.Y + 1.0f * strokeWidth), strokeColor);
            spriteBatch.DrawString(textFont, textString, new Vector2(textPosition.X + -1.0f * strokeWidth, textPosition.Y + 0.0f * strokeWidth), strokeColor);

            //draw the actual string
            spriteBatch.DrawString(textFont, textString, textPosition, textColor);
        }

        /// <summary>
        /// This func essentially replicates the behavior of the main SpriteBatch.DrawString function, but it
        /// fakes the stroking by drawing 8 duplicates of the string at the offsets in the original call
        /// It sucks, but it works
        /// </summary>
        /// <param name="font"></param>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <param name="color"></param>
        /// <param name="rotation"></param>
        /// <param name="origin"></param>
        /// <param name="scale"></param>
        /// <param name="effects"></param>
        /// <param name="layerDepth"></param>
        public static void DrawStrokedString(SpriteFont font, string text, Vector2 position, Color color,
           float rotation, Vector2 origin, float scale, SpriteEffects spriteEffects,
           float layerDepth, SpriteBatch spriteBatch)
        {

            // offset only scales the vertical steps. The horizontal steps stay at ±2, so the
            // outline is twice as wide as it is tall, and it is always black.
            float offset = 1.0f;

            // draw borders
            spriteBatch.DrawString(font, text, new Vector2(position.X + (-2.0f), position.Y + (-1.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);
            spriteBatch.DrawString(font, text, new Vector2(position.X + (0.0f), position.Y + (-1.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);
            spriteBatch.DrawString(font, text, new Vector2(position.X + (2.0f), position.Y + (-1.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);

            spriteBatch.DrawString(font, text, new Vector2(position.X + (2.0f), position.Y + (0.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);
            spriteBatch.DrawString(font, text, new Vector2(position.X + (2.0f), position.Y + (1.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);

            spriteBatch.DrawString(font, text, new Vector2(position.X + (0.0f), position.Y + (1.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);
            spriteBatch.DrawString(font, text, new Vector2(position.X + (-2.0f), position.Y + (1.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);
            spriteBatch.DrawString(font, text, new Vector2(position.X + (-2.0f), position.Y + (0.0f * offset)), Color.Black, rotation, origin, scale, spriteEffects, layerDepth);

            // draw fill
            spriteBatch.DrawString(font, text, position, color, rotation, origin, scale, spriteEffects, layerDepth);
        }

        /// <summary>
        /// Splits only on single spaces and adds a space after every word, so the result ends with
        /// a space. Each wrapped line starts with a newline before its first word, and a word wider
        /// than maxLineWidth is never split.
        /// </summary>
        public static string WrapText(SpriteFont spriteFont, string text, float maxLineWidth)
        {
            string[] words = text.Split(' ');
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            // The space is measured once and counted after every word, so lineWidth includes the
            // trailing space.
            float spaceWidth = spriteFont.MeasureString(" ").X;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);
                // Uses strict less-than, so a word that exactly fills the line wraps. With
                // lineWidth 100, word 50 and max 150, the word goes to a new line. If the first
                // word is too wide, the output begins with a newline.
                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}
