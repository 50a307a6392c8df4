/*
 * Tracks play statistics in static counters and flags and turns them into titled awards. Init
 * clears all of it. Update reads the player's state, advances the latch flags and the hunger
 * minimum, and requests each award whose condition holds through Award, which hands the title to
 * AwardComponent for the controlling player. Nothing in this class raises the public counters
 * except NumSleeps.
 */
namespace rogue {

    class AwardManager {
        /// <summary>
        /// HealthHitOne and HealthIsFull latch in order: health must first drop to exactly 1 and
        /// then later equal MaxHealth, and only Init clears them.
        /// </summary>
        private static bool HealthHitOne = false;
        private static bool HealthIsFull = false;
        private static bool GotCursed = false;
        /// <summary>
        /// Any reading below 10000 replaces this value, and it only ever moves down until Init
        /// restores it.
        /// </summary>
        private static int LowestHunger = 10000;

        public static int NumScrollsRead = 0;
        public static int NumTeleports = 0;
        public static int NumIdentifies = 0;
        public static int NumSleeps = 0;
        public static int NumItemsEnhanced = 0;
        public static int NumFoodEaten = 0;
        public static int NumTimesHungry = 0;
        public static int NumTimesWeak = 0;
        /// <summary>
        /// Holds the previous IsAsleep value, so NumSleeps counts transitions from awake to asleep
        /// rather than every call spent asleep.
        /// </summary>
        static bool wasAsleep = false;
        public static void Init() {
            NumScrollsRead = 0;
            NumTeleports = 0;
            NumIdentifies = 0;
            NumSleeps = 0;
            NumItemsEnhanced = 0;
            NumFoodEaten = 0;
            NumTimesHungry = 0;
            NumTimesWeak = 0;
            wasAsleep = false;

            LowestHunger = 10000;
            GotCursed = false;
            HealthHitOne = false;
            HealthIsFull = false;
        }

        public static void Update(Player player) {
            if (player.IsAsleep && !wasAsleep) {
                NumSleeps++;
            }
            wasAsleep = player.IsAsleep;
            if (player.CurHealth == 1) HealthHitOne = true;
            if (player.CurHealth == player.MaxHealth && HealthHitOne) {
                HealthIsFull = true;
            }
            // Awards are requested again on every call while their condition holds, so a title can
            // reach AwardComponent.GetAward many times.
            if (HealthIsFull) Award("Nothing's Going to Keep You Down");
            bool youareWearingACursedItem = false;
            foreach (Item item in player.ItemsCarried) {
                if (item.Cursed && player.IsWearing(item)) {
                    GotCursed = true;
                    youareWearingACursedItem = true;
                }
            }
            // GotCursed latches once any worn carried item is cursed, so Hex Master is requested
            // on a later call when no worn carried item is cursed.
            if (GotCursed && !youareWearingACursedItem) Award("Hex Master");

            if (player.Level >= 20) Award("God Among Men");

            // Example: thresholds 300 + 150 + 50 minus 495 turns taken gives 5, which pulls
            // LowestHunger below 10, so Fasting Master follows once the player is not Hungry.
            int HungerValue = (player.TurnsToHunger + player.TurnsToWeakness + player.TurnsToDeath) -
                              player.TotalTurns;

            if (HungerValue < LowestHunger) LowestHunger = HungerValue;
            if (!player.Hungry && LowestHunger < 10) Award("Fasting Master");
            if (NumScrollsRead > 10) Award("Scholarly");
            if (NumTeleports > 10) Award("Master of Time and Space");
            if (NumIdentifies > 10) Award("Appraising Master");
            if (NumSleeps > 10) Award("Sleeping Beauty");
            if (NumItemsEnhanced > 10) Award("Charming");
            if (NumFoodEaten > 20) Award("Glutton");
            if (NumTimesHungry > 10) Award("Loss of Appetite");
            // Once NumTimesWeak rises it stays nonzero until Init, which rules this award out for
            // the rest of that run.
            if (player.Level >= 10 && NumTimesWeak == 0) Award("Eat Like a King");

        }

        private static void Award(string title) {
            AwardComponent.GetAward(title, Control.ControllingPlayer, PlayerIndexExtensions.NameFromPlayer(Control.ControllingPlayer), "");

        }


    }
}
