/*
 * Named steps for the eight grid directions, with Y growing downward so Up is (0,-1). Diagonals
 * are not normalized: each has length √2 and moves one cell on both axes. Each getter returns a
 * copy of the Vector2 struct, so callers cannot change the stored values.
 */
using Microsoft.Xna.Framework;

namespace rogue
{
    public static class Vector2Constants
    {
        private static Vector2 p_Up = new Vector2(0, -1);
        public static Vector2 Up
        {
            get { return p_Up; }
        }

        private static Vector2 p_Right = new Vector2(1, 0);
        public static Vector2 Right
        {
            get { return p_Right; }
        }

        private static Vector2 p_Left = new Vector2(-1, 0);
        public static Vector2 Left
        {
            get { return p_Left; }
        }

        private static Vector2 p_Down = new Vector2(0, 1);
        public static Vector2 Down
        {
            get { return p_Down; }
        }

        /// <summary>
        /// Equals Up plus Left; the input manager's sum of those two presses lands on this value.
        /// </summary>
        private static Vector2 p_UpLeft = new Vector2(-1, -1);
        public static Vector2 UpLeft
        {
            get { return p_UpLeft; }
        }

        private static Vector2 p_UpRight = new Vector2(1, -1);
        public static Vector2 UpRight
        {
            get { return p_UpRight; }
        }

        private static Vector2 p_DownLeft = new Vector2(-1, 1);
        public static Vector2 DownLeft
        {
            get { return p_DownLeft; }
        }

        private static Vector2 p_DownRight = new Vector2(1, 1);
        public static Vector2 DownRight
        {
            get { return p_DownRight; }
        }
    }
}
