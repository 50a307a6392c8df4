/*
 * Event data that carries one integer, fixed in the constructor and readable only through the
 * Value property.
 */
using System;

namespace rogue
{
    public class IntegerEventArgs : EventArgs
    {
        private int value;
        public IntegerEventArgs(int integer)
        {
            value = integer;
        }

        public int Value
        {
            get { return value; }
        }
    }
}
