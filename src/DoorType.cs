namespace rogue
{
    /// <summary>
    /// One door in the level layout: a position and the direction it leads.
    /// </summary>
    public class DoorType
    {
        public int x, y;
        public directions direction;    //direction this door leads to
    }
}
