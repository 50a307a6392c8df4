using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NetworkStateManagement.Classes
{
   /*
    * Location
    * 
    * This is a possible location that a piece could fit into.
    */ 
    class Location
    {

        /// <summary>
        /// Set once a piece snaps here. This class never resets it.
        /// </summary>
        public bool hasBeenPlaced;
        public Vector2 position;

        /// <summary>
        /// position is the centre of the cell in screen pixels.
        /// </summary>
        public Location(Vector2 position)
        {
            hasBeenPlaced = false;
            this.position = position;
        }
        
   }
}
