namespace rogue
{
    /// <summary>
    /// What the player was when the run ended: written by Player, read by DeathScreen.
    /// </summary>
    public static class PlayerDeathAttributes
    {
        public static string killedByWhat = "";
        public static int Floor;
        public static int Level;
        public static int Gold;
        public static Player.Description description;
    }
}
