/*
 * Data only: an amount of gold paired with a position.
 */
using Microsoft.Xna.Framework;

namespace rogue {
    public class Gold
    {
        public int Amount;
        public Vector2 Position;        
    }
}
