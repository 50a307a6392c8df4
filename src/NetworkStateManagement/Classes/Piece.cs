using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace NetworkStateManagement.Classes
{
    /*
     * Piece
     * 
     * gets the sprite of the current piece
     */
    class Piece
    {

        public Vector2 position;
        public float rotation;
        public Texture2D sprite;
        public int index; //Number Corresponding to where in the grid array the piece belongs.

        /// <summary>
        /// The sprite is chosen by puzzle number and index. Every piece starts at (640,360), the
        /// centre of the 1280x720 back buffer.
        /// </summary>
        public Piece(int puzzleNum, int index, Random random) //Grid spots are numbered left to right then down
        {
            sprite = GlobalVariables.content.Load<Texture2D>("Assets\\Puzzles\\" + puzzleNum + "\\" + index);
            position = new Vector2(640, 360);
            // rotVal 3 leaves rotation at 0, so about one piece in four starts upright. The rest
            // start at 90, 180 or 270 degrees.
            int rotVal = random.Next(4);
            rotation = 0f;
            if (rotVal == 0)
                rotation = MathHelper.PiOver2;
            else if (rotVal == 1)
                rotation = MathHelper.Pi;
            else if (rotVal == 2)
                rotation = 3 * MathHelper.PiOver2;
            this.index = index;
        }

        /// <summary>
        /// Reaching a full turn resets rotation to 0, so four turns bring the piece upright again.
        /// </summary>
        public void rotateClockwise()
        {
            rotation += MathHelper.PiOver2;
            if (rotation >= MathHelper.TwoPi)
                rotation = 0f;
        }


        /// <summary>
        /// Values run down to -3π/2 before resetting. -π/2 and 3π/2 face the same way but only 0
        /// passes tryToPlace.
        /// </summary>
        public void rotateCounterClockwise()
        {
            rotation -= MathHelper.PiOver2;
            if (rotation <= -MathHelper.TwoPi)
                rotation = 0f;
        }

    }
}
