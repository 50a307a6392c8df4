/*
 * Builds the 28 slot centres that puzzle pieces must land on and records which slots are filled.
 * Each Piece holds its own slot index: tryToPlace tests it against that slot only, and
 * placeOverride marks the slot without any checks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace NetworkStateManagement.Classes
{
    class Grid
    {
        public Location[] locations;


        /*
         * Set up the locations array in the game.
         */ 
        public Grid()
        {
            locations = new Location[28];
            // The first centre sits half a unit past the 136, 72 offset, which gives (208, 144) at
            // unitSize 144.
            Vector2 pos = new Vector2(GlobalVariables.unitSize * 0 + GlobalVariables.unitSize / 2 + 136,
                                        GlobalVariables.unitSize * 0 + GlobalVariables.unitSize / 2 + 72);
            for (int i = 0; i < locations.Length; i++)
            {
                locations[i] = new Location(pos);
                pos.X = pos.X + GlobalVariables.unitSize;
                // X runs 208, 352 and on up to 1072; the next value, 1216, passes 1144, so each
                // row holds 7 slots and 28 slots fill 4 rows, giving index = row * 7 + column.
                if (pos.X >= 1144f)
                {
                    pos.X = GlobalVariables.unitSize * 0 + GlobalVariables.unitSize / 2 + 136;
                    pos.Y = pos.Y + GlobalVariables.unitSize;
                }
            }
        }

        /*
         * Piece has been placed on grid, see if it matches.
         */ 

        public bool tryToPlace(Piece piece)
        {

            bool placed = true;
            if (piece.rotation < -.1 || piece.rotation > .1) //Piece needs to be aligned
                return false;
            // The piece must lie within a third of a unit (48 pixels) of its slot on both axes, so
            // a drop near any other slot is refused.
            if (Math.Abs(piece.position.X - locations[piece.index].position.X) < GlobalVariables.unitSize / 3
                && Math.Abs(piece.position.Y - locations[piece.index].position.Y) < GlobalVariables.unitSize / 3)
            {
                //Snap into place - connect this.
                piece.rotation = 0;
                locations[piece.index].hasBeenPlaced = true;
                return true;
            }
            return false;
        }

        public void placeOverride(Piece piece)
        {
            //Snap into place - connect this.
            piece.rotation = 0;
            locations[piece.index].hasBeenPlaced = true;
        }

    }
}
