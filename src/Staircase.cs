/*
 * Pairs a staircase's position with the direction it leads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    public class Staircase
    {
        public Vector2 position;
        public StaircaseDirection direction;
    }
}
