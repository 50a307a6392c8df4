/*
 * Draws text one character at a time on a fixed horizontal grid, so each character gets the same
 * slot width whatever the font's own per-letter widths are. The slot width is the widest of the
 * ten digits as measured by the font, plus the font's Spacing.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace rogue
{
    internal class MonospacedSpriteFontDrawing
    {
        //numbers all appear to be the same size
        //but the letters of the alphabet are not...
        static List<char> DIGITS = new List<char>()
        {
            '0','1','2','3','4','5','6','7','8','9'
        };

        private struct CharPos
        {
            public char chr;
            public int x;
        }
       
        public static void DrawString(SpriteBatch sb, SpriteFont font, String str, Vector2 pos, Color color)
        {
            LinkedList<CharPos> pos_list = new LinkedList<CharPos>();
            int charWidth = GetFontCharWidth(font);
            for (int i = 0; i < str.Length; i++)
            {
                CharPos charPos;
                charPos.chr = str[i];
                charPos.x = (i * charWidth);

                // A '1' is pushed right by a third of the slot. With a 12 pixel slot, a '1' at
                // index 2 is drawn at x = 24 + 4 = 28.
                if (str[i] == '1')
                {
                    charPos.x += charWidth / 3;
                }

                pos_list.AddLast(charPos);
            }

            foreach (CharPos charPos in pos_list)
            {
                sb.DrawString(font, charPos.chr.ToString(), new Vector2(pos.X + charPos.x, pos.Y), color);
            }
        }


        private static int GetFontCharWidth(SpriteFont font)
        {
            int maxWidth = 0;
            foreach (char chr in DIGITS)
            {
                int width = (int)(font.MeasureString(chr.ToString()).X);
                if (width > maxWidth)
                    maxWidth = width;
            }

            // The widest digit is used so no digit overflows its slot. If it measures 11 and
            // Spacing is 1.0, each slot is 12 pixels. Spacing is truncated to an int.
            return maxWidth + (int)(font.Spacing);
        }
    }
}
