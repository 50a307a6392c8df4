namespace rogue
{
    /// <summary>
    /// A monster's side of a fight, rolled by Level.AddMonsters and passed by ref to Stats.
    /// </summary>
    public struct Combat_Monster
    {
        public int Accuracy;
        public int Strength;
        public int Defense;
        public int Health;
        public int MaxHealth;
        public int Level;
        public int Experiance_Drop;
    }
}
