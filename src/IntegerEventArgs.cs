using System;

namespace rogue
{
    /// <summary>
    /// Event data carrying one read-only integer value.
    /// </summary>
    public class IntegerEventArgs : EventArgs
    {
        private int it;
        public IntegerEventArgs(int integer)
        {
            it = integer;
        }

        public int Value
        {
            get { return it; }
        }
    }
}
