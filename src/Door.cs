/*
 * Data for a door: position, direction, Connected flag and room rectangle.
 */
using Microsoft.Xna.Framework;
namespace rogue
{
    public class Door
    {
        public Vector2 position;
        public Vector2 dir;
        public bool Connected;
        public Rectangle room;
    }
}
