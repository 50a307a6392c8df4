/*
 * Player health and accuracy values; accuracy starts at 70.
 */
namespace rogue
{
    public class PlayerStats
    {
        public int maxhealth = 0;
        public int curhealth = 0;
        public int accuracy = 70;
    }
}
