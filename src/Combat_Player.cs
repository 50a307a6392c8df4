namespace rogue
{
    /// <summary>
    /// The player's side of a fight, built by Player.combat and passed by ref to Stats.
    /// </summary>
    public struct Combat_Player
    {
        public int Accuracy;
        public int Strength;
        public int Defense;
        public int Health;
        public int MaxHealth;
        public int Level;
        public int ExpToNextLevel;
    }
}
