/*
 * Gives each scroll item one of eight scroll names, never reusing one, and carries out a scroll
 * when the player reads it. The constructor keeps the shared Main, whose random source, log,
 * player, monsters and item lists the methods read and change, looks up the message display
 * service and fills the name table. RandomizeScrolls pulls a fresh name for each scroll through
 * GetScrollName, which marks every name it returns as used. ReadScroll picks the effect from
 * CodeTag and changes the wielded weapon, the worn armor, carried or level items, or nearby
 * monsters. It then marks the scroll that was read for removal.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace rogue
{
    public class Scrolls
    {
        private Main main;
        private IMessageDisplay messageDisplay;
        /// <summary>
        /// Base damages for one fireball; the value taken from Main.chooseFromList is scaled per
        /// monster in Affect_Fireball.
        /// </summary>
        private readonly int[] FireballDamages = {10, 20, 40, 60};

        /// <summary>
        /// Parallel to scroll_name by index. Only InitScrollNames sets entries false, so once a
        /// name is handed out it stays taken for the life of this object.
        /// </summary>
        private bool[] scroll_name_used = new bool[8];
        private string[] scroll_name = new string[8];

        private bool[] scroll_description_known = new bool[8];

        public Scrolls(Main m)
        {
            main = m;
            messageDisplay = (IMessageDisplay) m.screenManager.Game.Services.GetService(typeof(IMessageDisplay));
            // Must run before any RandomizeScrolls call, since it fills the names GetScrollName
            // returns.
            InitScrollNames();
        }
        #region Scrolls
        /// <summary>
        /// Non-scroll items in the list keep their names; scroll items get distinct names in list
        /// order.
        /// </summary>
        public void RandomizeScrolls(List<Item> scrolls)
        {
            foreach (var item in scrolls)
            {
                if (item.itemType == ItemType.Scroll)
                {
                    item.Name = GetScrollName();
                }
            }
        }

        /// <summary>
        /// Draws an index from 0 to 7 and, if that name is taken, draws again by recursion.
        /// Example: with 0 and 4 used, a roll of 4 retries, and a roll of 2 returns "Scroll of
        /// Identify" and marks 2 used.
        /// </summary>
        string GetScrollName()
        {
            var i = main.random.Next(0, scroll_name.Length);

            if (scroll_name_used[i])
            {
                return GetScrollName();
            }
            else
            {
                scroll_name_used[i] = true;
                return scroll_name[i];
            }
        }

        void InitScrollNames()
        {

            scroll_name[0] = "Scroll of Enchant Weapon";
            scroll_description_known[0] = false;
            scroll_name_used[0] = false;

            scroll_name[1] = "Scroll of Enchant Armor";
            scroll_description_known[1] = false;
            scroll_name_used[1] = false;

            scroll_name[2] = "Scroll of Identify";
            scroll_description_known[2] = false;
            scroll_name_used[2] = false;

            scroll_name[3] = "Scroll of Remove Curse";
            scroll_description_known[3] = false;
            scroll_name_used[3] = false;

            scroll_name[4] = "Scroll of Fireball";
            scroll_description_known[4] = false;
            scroll_name_used[4] = false;

            scroll_name[5] = "Scroll of Summon Monster";
            scroll_description_known[5] = false;
            scroll_name_used[5] = false;

            scroll_name[6] = "Scroll of Call Genocide";
            scroll_description_known[6] = false;
            scroll_name_used[6] = false;

            scroll_name[7] = "Scroll of Teleport";
            scroll_description_known[7] = false;
            scroll_name_used[7] = false;
        }

        /// <summary>
        /// Effects are chosen by CodeTag, not by the randomized Name. After the effect, the scroll
        /// read is consumed, even if the effect found no target.
        /// </summary>
        public void ReadScroll(Item i)
        {
            switch (i.CodeTag)
            {
                #region Enchant Weapon
                // When the scroll is uncursed, the wielded weapon gains one current and one max
                // strength and becomes blessed. main.player.weaponWielded must be non-null for
                // either branch.
                case "senchweapon":
                {
                    if (!i.Cursed)
                    {
                        main.log.Add("you bathe in a wave of white light." +
                                     " instantly your weapon is improved.");
                        main.player.weaponWielded.Modifier_CurStrength++;
                        main.player.weaponWielded.Modifier_MaxStrength++;
                        main.player.weaponWielded.Blessed = true;
                        main.player.weaponWielded.Cursed = false;
                        main.player.weaponWielded.Enchanted = true;
                    }
                    else
                    {
                        // When the scroll is cursed, the weapon loses one of each instead, and the
                        // message goes to the log rather than the message display.
                        main.log.Add("you read a scroll. But, the scroll was cursed." +
                                     " your weapon is weakened.");
                        main.player.weaponWielded.Modifier_CurStrength--;
                        main.player.weaponWielded.Modifier_MaxStrength--;

                        // The weapon breaks when max strength reaches 0 or less, e.g. 1 becomes 0.
                        // Every carried item whose CodeTag equals the weapon's is marked to drop,
                        // so other carried items with that tag go too.
                        if (main.player.weaponWielded.Modifier_MaxStrength <= 0)
                        {
                            main.log.Add("your weapon breaks!");
                            foreach (var item in main.player.ItemsCarried)
                            {
                                if (item.CodeTag == main.player.weaponWielded.CodeTag)
                                {
                                    item.MarkedToDrop = true;
                                }
                            }
                        }
                        // The weapon stays wielded here and ends cursed and enchanted even after
                        // it breaks.
                        main.player.weaponWielded.Blessed = false;
                        main.player.weaponWielded.Cursed = true;
                        main.player.weaponWielded.Enchanted = true;
                    }
                    // Reading either kind of weapon scroll clears Cursed on every other carried
                    // weapon; the wielded one keeps what the scroll just set.
                    foreach (var item in main.player.ItemsCarried)
                    {
                        // Uses reference comparison, so another carried copy equal in every field
                        // still counts as a different weapon and is uncursed.
                        if (item.itemType == ItemType.Weapon && item != main.player.weaponWielded)
                            item.Cursed = false;
                    }
                }
                    break;
                #endregion
                #region Enchant Armor
                case "senchamor":
                {
                    // Follows the same pattern as the weapon scroll, applied to the worn armor's
                    // defense; main.player.ArmorWorn must be non-null for either branch.
                    if (!i.Cursed)
                    {
                        main.log.Add("you bathe in a wave of white light." +
                                     " instantly your armor is improved.");
                        main.player.ArmorWorn.Modifier_CurDefense++;
                        main.player.ArmorWorn.Modifier_MaxDefense++;
                        main.player.ArmorWorn.Blessed = true;
                        main.player.ArmorWorn.Cursed = false;
                        main.player.ArmorWorn.Enchanted = true;
                    }
                    else
                    {
                        main.log.Add("you read a scroll. But, the scroll was cursed." +
                                     " your Armor is weakened.");
                        main.player.ArmorWorn.Modifier_CurDefense--;
                        main.player.ArmorWorn.Modifier_MaxDefense--;

                        // Max defense at 0 or below marks every carried item sharing the armor's
                        // CodeTag to drop.
                        if (main.player.ArmorWorn.Modifier_MaxDefense <= 0)
                        {
                            main.log.Add("your Armor breaks!");
                            foreach (var item in main.player.ItemsCarried)
                            {
                                if (item.CodeTag == main.player.ArmorWorn.CodeTag)
                                {
                                    item.MarkedToDrop = true;
                                }
                            }
                        }

                        main.player.ArmorWorn.Blessed = false;
                        main.player.ArmorWorn.Cursed = true;
                        main.player.ArmorWorn.Enchanted = true;
                    }
                    // Likewise clears Cursed on every other carried armor.
                    foreach (var item in main.player.ItemsCarried)
                    {
                        if (item.itemType == ItemType.Armor && item != main.player.ArmorWorn)
                            item.Cursed = false;
                    }
                }
                    break;
                #endregion
                #region Identify
                // Unlocks the description of every carried item, whatever its type; items on the
                // floor stay locked.
                case "sidentify":
                    foreach (var item in main.player.ItemsCarried)
                    {
                        item.DescriptionLocked = false;
                    }
                    // Identify reports through the message display, not the log used by the other
                    // scrolls here.
                    messageDisplay.ShowMessage("you suddenly know things");
                    break;
                #endregion
                #region Remove Curse
                // Every cursed item, carried or on the level, is uncursed, flagged NeedToBeRemoved
                // and has eight modifiers set to 0. Modifier_Level is left as it was, and uncursed
                // items are not touched.
                case "sremovecurse":
                    main.log.Add("you are suprounded by a blue light. You hear faint chants in another tounge.");
                    foreach (var item in main.player.ItemsCarried)
                    {
                        if (item.Cursed)
                        {
                            item.Cursed = false;
                            item.NeedToBeRemoved = true;

                            item.Modifier_CurDefense = 0;
                            item.Modifier_CurHealth = 0;
                            item.Modifier_CurStrength = 0;
                            item.Modifier_Dexterity = 0;

                            item.Modifier_MaxDefense = 0;
                            item.Modifier_MaxHealth = 0;
                            item.Modifier_MaxStrength = 0;
                            item.Modifier_Luck = 0;
                        }
                    }
                    foreach (var item in main.staticItems.levelItems)
                    {
                        if (item.Cursed)
                        {
                            item.Cursed = false;
                            item.NeedToBeRemoved = true;
                            item.Modifier_CurDefense = 0;
                            item.Modifier_CurHealth = 0;
                            item.Modifier_CurStrength = 0;
                            item.Modifier_Dexterity = 0;

                            item.Modifier_MaxDefense = 0;
                            item.Modifier_MaxHealth = 0;
                            item.Modifier_MaxStrength = 0;
                            item.Modifier_Luck = 0;
                        }
                    }
                    // Runs once, after both loops, so it sees every modifier zeroed above.
                    main.player.CalculateModifiers();
                    break;
                #endregion
                #region Fireball
                case "sfireball":
                    {
                        // Targets are monsters strictly closer than 4 by straight-line distance; a
                        // monster offset (3, 3) from the player is about 4.24 away and is missed.
                        var list = new List<Monster>();
                        foreach (var mon in main.monsters)
                        {
                            if (Vector2.Distance(mon.position, main.player.position) < 4)
                            {
                                list.Add(mon);
                            }
                        }
                        // The base damage is chosen only when there is a target; with none, the
                        // scroll is still consumed below.
                        if (list.Count > 0)
                        {
                            var damage = Main.chooseFromList(FireballDamages);
                            Affect_Fireball(list, damage);
                            main.log.Add("you release a blaze from the scroll!");
                        }
                        else
                            main.log.Add("you release scorching flames into the void");
                        break;
                    }
                #endregion
                // A tag with no case here changes nothing, yet still reaches the consuming loops.
                default:
                    break;
            }
            //get rid off the scroll
            foreach (var item in main.player.ItemsCarried)
            {
                // Only the scroll read is consumed before the method returns, so a stack of
                // identical scrolls loses one. Every carried item needs a non-null CodeTag; empty
                // ones are skipped.
                if (item.CodeTag.Length == 0) continue;
                if (item == i)
                {
                    item.MarkedToDrop = true;
                    return;
                }
            }

            // Reached only when the scroll is not carried, i.e. it was read from the floor. That
            // level item is removed.
            foreach (var item in main.staticItems.levelItems)
            {
                if (item.CodeTag.Length == 0) continue;
                if (item == i)
                {
                    item.NeedToBeRemoved = true;
                    return;
                }
            }

        }

        /// <summary>
        /// Each monster takes its own share of damageRange. Next(3, 8) gives 3 to 7, so the share
        /// is 30% to 70% of the base, truncated. Example: base 40 with a roll of 5 deals 20; base
        /// 10 with a roll of 3 deals 3.
        /// </summary>
        void Affect_Fireball(List<Monster> monsters, int damageRange)
        {
            foreach (Monster mon in monsters)
            {
                int damage = (int)(damageRange * (main.random.Next( 3, 8) / 10f));

                // Health may go below zero; the monster is not taken out of main.monsters here.
                mon.CurHealth -= damage;

                //add to player stats
                main.player.MonsterDeely += damage;
                main.player.CurDamageDelt += damage;
                main.log.Add(string.Format("the monster {0} suffers {1} points from your fireball", (mon.Name ??"Unknown"), damage));

                // A kill is logged and counted on any hit that leaves health at 0 or less; the
                // kill count rises even at max level.
                if (mon.CurHealth <= 0)    // die
                {
                    if (mon.Name == "Inigo")
                    {
                        main.InigoSpawned = false;
                        main.ParkourFailed = false;
                    }

                    main.log.Add(mon.Name + " is DEAD");
                    main.player.MonsterKillCount++;

                    //if player is not at max level, give him some experience for the kill
                    if (main.player.CharacterLevel != main.MaxPlayerLevel)
                    {
                        // Experience comes from the monster's ExperienceGiven and is skipped only
                        // when CharacterLevel equals MaxPlayerLevel.
                        int gain = mon.ExperienceGiven;
                        main.player.CurExperience += gain;
                        main.log.Add("you killed the " + mon.Name +
                                     "and recieved " + gain + " experience points");
                    }
                }
            }
        }

        #endregion
    }
}
