/*
 * Data for a passage cell: its map position and junction flag.
 */
using Microsoft.Xna.Framework;
namespace rogue
{
    public class Passage
    {
        public Vector2 position;
        public bool IsJunction;
    }
}
