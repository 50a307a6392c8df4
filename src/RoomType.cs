/*
 * Holds a room's bounds as a rectangle together with an integer type.
 */
using System;
using Microsoft.Xna.Framework;

namespace rogue
{
    public class RoomType
    {
        public Rectangle sizePosition;
        public int Type;
    }
}
