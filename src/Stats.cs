/*
 * Resolves combat rounds with the random generator of the Main passed to Initialize, which has to
 * run before Fight or Attack. Fight has the player strike first, and the monster answers only if
 * it is still alive. Attack is a monster strike alone. Both change health through the ref
 * parameters and describe the round in a new FightResults.
 */
namespace rogue
{
    public class Stats
    {
        static Main main;

        public static void Initialize(Main m)
        {
            main = m;
        }

        public static FightResults Fight(ref Combat_Player player, ref Combat_Monster monster)
        {
            FightResults results = new FightResults();

            // Next(0, 100) yields 0 to 99, so accuracy 70 hits on 71 of 100 rolls, and accuracy 0
            // still hits on one.
            if (main.random.Next(0, 100) <= player.Accuracy) // Player hit rate
            {
                int damage = player.Strength - monster.Defense;
                if (damage < 1)
                {
                    damage = 1;
                }
                if (damage > 0)
                {
                    monster.Health = monster.Health - damage;
                }
                results.p1Damage = damage;
                results.p1Hit = true;
            }

            if (monster.Health > 0) // Only attack if monster is still alive
            {
                if (main.random.Next(0, 100) <= monster.Accuracy) // Monster hit rate
                {
                    int damage = monster.Strength - player.Defense;
                    // Adds a spread from -2*Level up to 2*Level-1; at Level 3 that is -6 to 5.
                    damage += main.random.Next(-monster.Level * 2, monster.Level * 2);
                    // The cap is applied before the 1-damage floor, so the floor wins. MaxHealth
                    // 60 caps damage at 10, while MaxHealth 5 gives a cap of 0 and damage 1.
                    int damageCap = player.MaxHealth / 6;

                    if (damage > damageCap)
                    {
                        damage = damageCap;
                    }
                    if (damage < 1)
                    {
                        damage = 1;
                    }
                    results.p2Damage = damage;
                    player.Health = player.Health - damage;
                    results.p2Hit = true;
                }
            }

            if (player.Health <= 0)
            {
                results.p1Alive = false;
            }

            if (monster.Health <= 0)
            {
                results.p2Alive = false;
            }

            return results;
        }

        /// <summary>
        /// attack only with the monster
        /// </summary>
        /// <param name="player"></param>
        /// <param name="monster"></param>
        /// <returns></returns>
        public static FightResults Attack(ref Combat_Player player, ref Combat_Monster monster)
        {
            FightResults results = new FightResults();


                if (monster.Accuracy >= main.random.Next(0, 100)) // Monster hit rate
                {
                    int damage = monster.Strength - player.Defense;
                    damage += main.random.Next(-monster.Level * 2, monster.Level * 2);
                    // Here the floor comes before the cap, so MaxHealth below 6 yields 0 damage.
                    int damageCap = player.MaxHealth / 6;

                    if (damage < 1)
                    {
                        damage = 1;
                    }
                    if (damage > damageCap)
                    {
                        damage = damageCap;
                    }

                    // Unlike in Fight, monster damage is reported in the p1 fields.
                    results.p1Damage = damage;
                    player.Health = player.Health - damage;
                    results.p1Hit = true;
                }

            return results;

        }
    }
}
