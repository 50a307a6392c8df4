using Microsoft.Xna.Framework;
namespace rogue
{
    /// <summary>
    /// Room bounds in map cells; KillMe flags it for removal.
    /// </summary>
    public class Room
    {
        public Rectangle sizePosition;
        public bool KillMe;
    }
}
