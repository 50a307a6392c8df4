/*
 * Draws a one-pixel-thick straight segment between two points by stretching a 1x1 texture along x
 * and rotating it around the first point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;

namespace rogue
{
    public class Line
    {
        private Texture2D mSquare;

        public Vector2 EndPointOne, EndPointTwo;
        public Color LineColor = Color.Black;

        public Line(Vector2 thePointOne, Vector2 thePointTwo, ContentManager theContent)
        {
            // save end points
            EndPointOne = thePointOne;
            EndPointTwo = thePointTwo;

            // get texture
            mSquare = theContent.Load<Texture2D>("pixel");
        }

        public void Draw(SpriteBatch theSpriteBatch, Vector2 offset)
        {
            // orientate & draw line
            Vector2 iniPos = EndPointOne + offset;
            Vector2 endPos = EndPointTwo + offset;
            float lineLength = Vector2.Distance(iniPos, endPos);
            float angle = (float)Math.Atan2(endPos.Y - iniPos.Y, endPos.X - iniPos.X);
            // For example, from (0,0) to (3,4) the pixel is scaled to 5 by 1 and turned by
            // Atan2(4, 3), about 0.93 radians, pivoting at iniPos.
            theSpriteBatch.Draw(mSquare, iniPos, new Rectangle(0, 0, 1, 1), LineColor, angle, Vector2.Zero, new Vector2(lineLength, 1), SpriteEffects.None, 0);
        }
    }
}
