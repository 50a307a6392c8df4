/*
 * Holds a monster's health, accuracy and hit-count figures; every field starts at zero.
 */
namespace rogue
{
    public class MonsterStats
    {
        public int maxhealth = 0;
        public int curhealth = 0;
        public int accuracy = 0;
        public int HitsToKillPlayer = 0;
        public int HitsToDie = 0;
        public int MaxHitsToDie = 0;
    }
}
