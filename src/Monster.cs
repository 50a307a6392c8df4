/*
 * Holds monster data and the per-level monster logic. The constructor deserializes every XML file
 * in the content "Monsters" folder into staticMonsters, which serve as templates. CreateMonster
 * copies a random template allowed on the current floor and rolls its hit counts from floor depth
 * and player level. UpdateMonsters walks levelMonsters, which is filled through AddLevelMonster.
 * Each unfrozen monster that has not yet moved can notice the player inside its sight square and
 * step one tile toward them, attacking instead when that step would land on the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace rogue
{
    [Serializable]
    public class Monster
    {
        //Stats and such
        public string Name;
        public MonsterType monsterType;
        public int Sight = 8;
        public int MaxHealth;
        public int CurHealth;
        public int MaxStrength;
        public int CurStrength;
        public int MaxDefense;
        public int CurDefense;
        public int Dexterity;
        /// <summary>
        /// MinFloor and MaxFloor bound the floors on which CanCreateMonsterOnFloor allows this
        /// template; a MaxFloor of -1 means no upper bound.
        /// </summary>
        public int MinFloor;
        public int MaxFloor;
        public int Experiance;

        //World status
        public Vector2 position;
        public bool RemoveMe;
        public bool HasMovedThisTurn;
        public bool Attacking;
        public bool PlayerInSight;
        public bool WaitUntilAttacked;
        public bool Frozen;
        public MonsterStats monsterStats;
        public Combat_Monster combat;
    }

    public class StaticMonsters
    {
        private Main main;
        private Microsoft.Xna.Framework.Content.ContentManager content;

        /// <summary>
        /// Templates filled by Load; CreateMonster copies from them and never hands one out
        /// directly.
        /// </summary>
        public List<Monster> staticMonsters = new List<Monster>();

        public List<Monster> levelMonsters = new List<Monster>();
        public void AddLevelMonster(Monster m)
        {
            levelMonsters.Add(m);
        }

        /// <summary>
        /// Load runs right away, so templates exist as soon as the object is built.
        /// </summary>
        public StaticMonsters(Main m, Microsoft.Xna.Framework.Content.ContentManager cnt)
        {
            main = m;
            content = cnt;
            Load();
        }

        public Monster CreateMonster()
        {
            List<Monster> monsters = new List<Monster>();

            foreach (Monster m in staticMonsters)
            {
                if (CanCreateMonsterOnFloor(main.level.CURRENT_LEVEL, m))
                {
                    // A fresh instance is built so the rolled stats and position below never touch
                    // the shared template.
                    Monster thisMon = new Monster();

                    thisMon.CurDefense = m.CurDefense;
                    thisMon.CurHealth = m.CurHealth;
                    thisMon.CurStrength = m.CurStrength;
                    thisMon.Dexterity = m.Dexterity;
                    thisMon.MaxDefense = m.MaxDefense;
                    thisMon.MaxFloor = m.MaxFloor;
                    thisMon.MaxHealth = m.MaxHealth;
                    thisMon.MaxStrength = m.MaxStrength;
                    thisMon.MinFloor = m.MinFloor;
                    thisMon.monsterType = m.monsterType;
                    thisMon.Name = m.Name;
                    thisMon.position = Vector2.Zero;
                    thisMon.Experiance = m.Experiance;
                    thisMon.monsterStats = new MonsterStats();
                    thisMon.monsterStats.maxhealth = thisMon.MaxHealth;
                    thisMon.monsterStats.curhealth = thisMon.CurHealth;
                    // Next(0, 20) yields 0 to 19, so accuracy lands between 60 and 79.
                    thisMon.monsterStats.accuracy = 70 + ((main.random.Next(0, 20) - 10));
                    // Next(0, 4) yields 0 to 3, so HitsToKillPlayer lands between 3 and 6.
                    thisMon.monsterStats.HitsToKillPlayer = 5 + (main.random.Next(0, 4) - 2);
                    thisMon.monsterStats.HitsToDie = main.random.Next(1, 4);

                    // On floor 5, Next(1, 3) gives 1 or 2 and Next(0, ceil(5/4) = 2) gives 0 or 1,
                    // so the base is 1 to 3.
                    thisMon.monsterStats.HitsToDie = main.random.Next(1, 3) + main.random.Next(0, (int)Math.Ceiling((float)main.level.CURRENT_LEVEL / 4));
                    int transformationOdds = main.random.Next(0, 100);
                    // Values 71 to 99 pass, 29 of 100, adding ceil(floor/3) hits; on floor 5 that
                    // is +2.
                    if (transformationOdds > 70)
                    {
                        thisMon.monsterStats.HitsToDie += (int)Math.Ceiling((float)main.level.CURRENT_LEVEL / 3);
                    }

                    // Each player level removes one hit, and the result is clamped so it never
                    // drops below 1.
                    thisMon.monsterStats.HitsToDie -= main.player.Level;
                    if (thisMon.monsterStats.HitsToDie <= 0)
                    {
                        thisMon.monsterStats.HitsToDie = 1;
                    }

                    // A one-hit monster is raised to two hits when Next(0, 10) gives 5 to 9, half
                    // the time.
                    if (thisMon.monsterStats.HitsToDie == 1)
                    {
                        int randonLowHitOdds = main.random.Next(0, 10);
                        if (randonLowHitOdds > 4)
                        {
                            thisMon.monsterStats.HitsToDie = 2;
                        }
                    }
                    // The final roll is kept as the maximum, so later hits can be measured against
                    // the starting value.
                    thisMon.monsterStats.MaxHitsToDie = thisMon.monsterStats.HitsToDie;

                    monsters.Add(thisMon);
                }
            }

            // Random.Next(0, Count) picks uniformly among the eligible copies. If no template fits
            // the floor, Count is 0 and indexing the empty list throws
            // ArgumentOutOfRangeException.
            return monsters[main.random.Next(0, monsters.Count)];
        }

        bool CanCreateMonsterOnFloor(int level, Monster m)
        {
            if (level >= m.MinFloor)
            {
                if (m.MaxFloor == -1)
                {
                    return true;
                }
                else if (level <= m.MaxFloor)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        void Load()
        {
            XmlSerializer xml = new XmlSerializer(typeof(Monster));
            Console.WriteLine("loading");
            // Each file in the directory is read as one serialized Monster; a file that is not
            // valid XML for Monster makes Deserialize throw and stops loading.
            var files = System.IO.Directory.GetFiles(System.IO.Path.Combine(AppContext.BaseDirectory, content.RootDirectory, "Monsters"));

            foreach (string s in files)
            {
                using System.IO.FileStream f = System.IO.File.OpenRead(s);
                Monster mon = (Monster)xml.Deserialize(f);
                Console.WriteLine("X: " + mon.position.X.ToString() + "  Y: " + mon.position.Y.ToString());
                staticMonsters.Add(mon);
                f.Close();
            }
        }

        public void UpdateMonsters()
        {
            foreach (Monster m in levelMonsters)
            {
                // A monster that has moved this turn or is Frozen is skipped. The flag is set
                // before acting, so a second call does nothing for it until the flag is cleared.
                if (!m.HasMovedThisTurn)
                {
                    if (!m.Frozen)
                    {
                        m.HasMovedThisTurn = true;

                        /*This part controls the way the monsters move, and attack*/
                        if (!m.WaitUntilAttacked)
                        {
                            // The sight area is a square of side Sight centred on the monster.
                            // With Sight 8 at (10,10), it spans x and y 6 to 13, because
                            // Rectangle.Contains excludes the right and bottom edges.
                            Rectangle sight_circle = new Rectangle((int)(m.position.X - m.Sight / 2), (int)(m.position.Y - m.Sight / 2), m.Sight, m.Sight);
                            if (sight_circle.Contains((int)main.player.Position.X, (int)main.player.Position.Y))
                            {
                                m.Attacking = true;
                                m.PlayerInSight = true;
                            }
                        }

                        // This method only sets Attacking and PlayerInSight to true, so once set
                        // they stay set here and the monster keeps chasing even after the player
                        // leaves the square.
                        if (m.Attacking)
                        {
                            if (m.PlayerInSight)
                            {
                                MoveTowardsPlayer(m);
                            }
                        }
                    }
                }
            }
        }

        void MoveTowardsPlayer(Monster m)
        {
            // The combat stats' health is refreshed from the monster's own fields before it acts.
            m.monsterStats.maxhealth = m.MaxHealth;
            m.monsterStats.curhealth = m.CurHealth;

            Vector2 monVec = m.position;
            Vector2 moveVec = Vector2.Zero;
            Vector2 playVec = main.player.Position;

            //For the x
            if (playVec.X < monVec.X)
            {
                // The offset tested includes any step already chosen, so the Y checks below test
                // the diagonal. For a player up and left, (-1,0) is tried first, then (-1,-1).
                if (main.level.NextTileIsPassable(monVec, moveVec + new Vector2(-1, 0)))
                {
                    moveVec.X -= 1;
                }
            }

            if (playVec.X > monVec.X)
            {
                if (main.level.NextTileIsPassable(monVec, moveVec + new Vector2(1, 0)))
                {
                    moveVec.X += 1;
                }
            }

            //For the Y
            if (playVec.Y < monVec.Y)
            {
                if (main.level.NextTileIsPassable(monVec, moveVec + new Vector2(0, -1)))
                {
                    moveVec.Y -= 1;
                }
            }

            if (playVec.Y > monVec.Y)
            {
                if (main.level.NextTileIsPassable(monVec, moveVec + new Vector2(0, 1)))
                {
                    moveVec.Y += 1;
                }
            }

            // If the chosen step lands exactly on the player, the monster attacks instead of
            // moving. A fully blocked step leaves moveVec zero and the monster stays put.
            if ((m.position + moveVec) != playVec)
            {
                if (!main.level.MonsterThere(m.position + moveVec))
                {
                    // The old tile is cleared before the move and the new one marked after, so the
                    // level's cover data follows the monster. MonsterThere keeps two monsters off
                    // one tile.
                    main.level.SetTileCovered(m.position, CoveredBy.Nothing);
                    m.position += moveVec;
                    main.level.SetTileCovered(m.position, CoveredBy.Monster);
                }
            }
            else //Player is there
            {
                if (m.CurHealth > 0)
                {
                    Combat_Player playerCombat = main.player.combat;

                    // The player's combat value goes through a local because Attack takes it by
                    // ref, and it is written back so whatever Attack changed reaches the player.
                    FightResults results = Stats.Attack(ref playerCombat, ref m.combat);
                    main.player.combat = playerCombat;
                    if (results.p1Hit)
                    {
                        main.messageDisplay.ShowMessage("the " + m.Name.ToLower() + " hit for " + results.p1Damage.ToString() + " dmg");
                        SoundComponent.PlaySound(GameSound.TookDamage);
                        RumbleComponent.DamageRumble();
                        Player.VignetteScreen(main.player);
                    }
                    else
                    {
                        main.messageDisplay.ShowMessage("the " + m.Name.ToLower() + " misses");
                        SoundComponent.PlaySound(GameSound.AttackMissed);
                    }

                    // Recorded on both hit and miss, as the article plus the monster name.
                    main.player.LastHurtyThing = Player.GetArticle(m.Name) + " " + m.Name;
                }
            }
        }
    }
}
