/*
 * Holds one map cell's position, type, visibility and covering, plus a table from names to drawing
 * colours.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    public class Tile
    {
        public Vector2 position;
        public TileType tileType;
        public bool Visible = false;
        public CoveredBy coveredBy;

        /// <summary>
        /// Names must match exactly, including case. Any name not listed, null included, gives
        /// White, the same colour as "player".
        /// </summary>
        public static Color GetColorFromName(string name) {
            Color color = Color.White;
            switch (name) {
                case "player": color = Color.White; break;
                case "floor": color = Color.DarkGreen; break;
                case "horizontal_wall": color = Color.Yellow; break;
                case "vertical_wall": color = Color.DarkOrange; break;
                case "door": color = Color.Yellow; break;
                case "weapon": color = Color.DarkRed; break;
                case "armor": color = Color.DarkRed; break;
                case "potion": color = Color.DarkRed; break;
                case "ring": color = Color.DarkRed; break;
                case "scroll": color = Color.DarkRed; break;
                case "gold": color = Color.Yellow; break;
                case "food": color = Color.DarkRed; break;
                case "stair": color = Color.Green; break;
            }
            return color;
        }
    }
}
