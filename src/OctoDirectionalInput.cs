/*
 * Static state shared across the game: which player's gamepad is read, the last confirmed
 * eight-way direction, and a flag that is set when that direction is published.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    public class OctoDirectionalInput
    {
	    public OctoDirectionalInput() {
        }        

        public static PlayerIndex ControllingPlayer = PlayerIndex.One;
        public static Vector2 CurrentDirection = Vector2.Zero;
        public static bool NewInput = true;
        
    }
}
