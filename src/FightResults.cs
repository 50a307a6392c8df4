/*
 * Records one combat round: each side's survival, whether it hit, and damage dealt.
 */
namespace rogue
{
    public class FightResults
    {
        public bool p1Alive = true;
        public bool p2Alive = true;
        public bool p1Hit = false;
        public bool p2Hit = false;
        public int p1Damage = 0;
        public int p2Damage = 0;
    }
}
