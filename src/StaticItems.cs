/*
 * Loads item templates from XML files, keeps a per-game list of copies with randomized names, and
 * creates random items for the floors. The static LoadContent must run before any StaticItems is
 * constructed, since the constructor's Load copies the templates it read. main.scrolls,
 * main.potions and main.rings must already exist for the renaming step. GetRandomItem picks a
 * type, keeps the templates allowed on the floor, copies one, and may swap a poison potion or roll
 * a curse or blessing. Items placed on a level live in levelItems, which the scroll and potion
 * code also searches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    public class StaticItems
    {
        ContentManager content;
        private Main main;

        /// <summary>
        /// Holds the templates as read from disk, shared by every instance; Load and the renaming
        /// work on copies.
        /// </summary>
        private static List<Item> staticStaticItmes;
        int totalItems;

        public List<Item> staticItems = new List<Item>();
        public List<Item> levelItems = new List<Item>();

        /// <summary>
        /// Type, template and poison-swap rolls use this tick-seeded generator; the curse and
        /// blessing rolls use main.random.
        /// </summary>
        Random random = new Random(Environment.TickCount);

        public StaticItems(Main m, ContentManager Cnt)
        {
            content = Cnt;
            main = m;

            Load();
        }

        public static void LoadContent( ContentManager content)
        {
            var xs = new XmlSerializer(typeof (Item));
            // Every file in the Items folder under the content root is read as one serialized
            // Item, in the order Directory.GetFiles returns.
            ICollection<string> files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, content.RootDirectory, "Items"));

            staticStaticItmes = new List<Item>();
            // Resets the ID counter that CopyOf advances.
            Item.totalItems = 0;

            Item temp;
            foreach (string str in files)
            {
                using FileStream stream = File.OpenRead(str);
                temp = (Item)xs.Deserialize(stream);
                staticStaticItmes.Add(temp);
                stream.Close();
            }
        }

        /// <summary>
        /// Copies field by field rather than through CopyOf, so Item.totalItems is untouched and
        /// each copy keeps the ID from its file.
        /// </summary>
        void Load()
        {
            Item temp;
            foreach (Item i in staticStaticItmes)
            {
                temp = new Item();
                temp.Blessed = i.Blessed;
                temp.CodeTag = i.CodeTag;
                temp.Cursed = i.Cursed;
                temp.Description = i.Description;
                temp.DescriptionLocked = i.DescriptionLocked;
                temp.Enchanted = i.Enchanted;
                temp.ID = i.ID;
                temp.itemType = i.itemType;
                temp.Maximum_Floor = i.Maximum_Floor;
                temp.Miniumum_Floor = i.Miniumum_Floor;
                temp.Modifier_CurDefense = i.Modifier_CurDefense;
                temp.Modifier_CurHealth = i.Modifier_CurHealth;
                temp.Modifier_CurStrength = i.Modifier_CurStrength;
                temp.Modifier_Dexterity = i.Modifier_Dexterity;
                temp.Modifier_Level = i.Modifier_Level;
                temp.Modifier_Luck = i.Modifier_Luck;
                temp.Modifier_MaxDefense = i.Modifier_MaxDefense;
                temp.Modifier_MaxHealth = i.Modifier_MaxHealth;
                temp.Modifier_MaxStrength = i.Modifier_MaxStrength;
                temp.Name = i.Name;
                temp.NeedToBeRemoved = i.NeedToBeRemoved;
                temp.numTimesWorn = i.numTimesWorn;
                temp.position = i.position;
                temp.useType = i.useType;

                staticItems.Add(temp);
            }

            // Renaming the copies leaves the shared templates with their file names for the next
            // game.
            main.scrolls.RandomizeScrolls(staticItems);
            main.potions.RandomizePotions(staticItems);
            main.rings.RandomizeRings(staticItems);
        }

        public void AddLevelItem(Item i)
        {
            levelItems.Add(i);
        }

        /// <summary>
        /// A Miniumum_Floor of -1 allows any level from -1 up, and a Maximum_Floor of 0 means no
        /// upper limit. Example with min 2 and max 5: level 1 fails, 3 passes, 6 fails.
        /// </summary>
        public bool CanCreateItemOnFloor(int level, Item i)
        {
            if (level >= i.Miniumum_Floor)
            {
                if (i.Miniumum_Floor == -1)
                    return true;

                if (i.Maximum_Floor != 0)
                {
                    if (level <= i.Maximum_Floor)
                    {
                        return true;
                    }
                }
                else return true;

            }
            return false;
        }

        public Item GetRandomItem(int level)
        {
            var kind = (ItemType)random.Next(0, 5);

            // this makes it harder to see armor or rings. kinda hacky but whatevs
            if (kind == ItemType.Armor || kind ==  ItemType.Weapon || kind == ItemType.Ring)
            {
                // Armor, weapons and rings survive only when r is 30 or less, 31 rolls in 100;
                // otherwise the whole choice, type included, starts over by recursion.
                var r = random.Next(0, 100);
                if (r > 30) 
                    return GetRandomItem(level);
            }

            var pl = new List<Item>();

            foreach (Item item in staticItems)
            {
                if (item.itemType == kind)
                    if (CanCreateItemOnFloor(level, item))
                        pl.Add(item);
            }

            // With no template of this type allowed on the floor, the whole choice starts over.
            if (pl.Count == 0)
                return GetRandomItem(level);

            var n1 = random.Next(0, pl.Count);
            // The copy gets a fresh ID from Item.totalItems.
            var ret = Item.CopyOf( pl[n1]);

            #region Populate curses
            if (ret.CodeTag == "ppoison")
            {
                var r = random.Next(0, 100);
                // Rolls 0 to 69, 70 in 100, replace poison with a copy of the potion whose
                // Description is "potion of healing".
                if ( r < 70)
                {
                    ret = GetPotion("potion of healing");
                }
            }
            var n2 = main.random.Next( 0, 10);

            // Only a roll of 9 passes, 1 in 10, and only armor, weapons and rings can change.
            // Rolls of 7 to 9 on s then curse, so such items end up cursed 3% and blessed 7% of
            // the time.
            if (n2 > 8)
            {
                if (ItemCanBeCursed(ret))
                {
                    var s = main.random.Next(0, 10);
                    bool iscursed;
                    if (s > 6)
                        iscursed = true;
                    else iscursed = false;

                    if (iscursed)
                    {
                        ret.Cursed = true;
                        // Each of four stats drops by its own 1 to 4, applied equally to current
                        // and max; dexterity has a single value. The blessed branch mirrors this
                        // with gains.
                        var defneg = main.random.Next(1, 5);
                        var strneg = main.random.Next(1, 5);
                        var hpneg = main.random.Next(1, 5);
                        var dexneg = main.random.Next(1, 5);

                        ret.Modifier_CurDefense -= defneg;
                        ret.Modifier_MaxDefense -= defneg;

                        ret.Modifier_CurStrength -= strneg;
                        ret.Modifier_MaxStrength -= strneg;

                        ret.Modifier_CurHealth -= hpneg;
                        ret.Modifier_MaxHealth -= hpneg;

                        ret.Modifier_Dexterity -= dexneg;
                    }
                    if (!iscursed)
                    {
                        ret.Blessed = true;

                        var defup = main.random.Next(1, 5);
                        var strup = main.random.Next(1, 5);
                        var hpup = main.random.Next(1, 5);
                        var dexup = main.random.Next(1, 5);

                        ret.Modifier_CurDefense += defup;
                        ret.Modifier_MaxDefense += defup;

                        ret.Modifier_CurStrength += strup;
                        ret.Modifier_MaxStrength += strup;

                        ret.Modifier_CurHealth += hpup;
                        ret.Modifier_MaxHealth += hpup;

                        ret.Modifier_Dexterity += dexup;
                    }
                }
            }
            #endregion
            pl = null;
            return ret;
        }

        public bool ItemCanBeCursed(Item i)
        {
            if (i.itemType == ItemType.Armor || i.itemType == ItemType.Weapon || i.itemType == ItemType.Ring)
                return true;
            return false;
        }
        /// <summary>
        /// Types with no case map to CoveredBy.Weapon.
        /// </summary>
        public CoveredBy GetItemCoveredByType(ItemType i)
        {
            var ret = new CoveredBy();
            switch (i)
            {
                case ItemType.Armor:
                    ret = CoveredBy.Armor;
                    break;
                case ItemType.Potion:
                    ret = CoveredBy.Potion;
                    break;
                case ItemType.Ring:
                    ret = CoveredBy.Ring;
                    break;
                case ItemType.Scroll:
                    ret = CoveredBy.Scroll;
                    break;
                case ItemType.Weapon:
                    ret = CoveredBy.Weapon;
                    break;
                case ItemType.Gold:
                    ret = CoveredBy.Gold;
                    break;
                case ItemType.Food:
                    ret = CoveredBy.Food;
                    break;
                default:
                    ret = CoveredBy.Weapon;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Matches the Name after renaming, so scrolls, potions and rings are found by this game's
        /// random name. A miss throws.
        /// </summary>
        public Item GetItem(string what)
        {
            foreach (var item in staticItems)
            {
                if (item.Name == what)
                    return Item.CopyOf(item);
            }
            throw new Exception("Item '" + what + "' does not exist!");
        }

        /// <summary>
        /// Compares positions exactly; the i-- after RemoveAt re-checks the index the next item has
        /// shifted into.
        /// </summary>
        public void RemoveItemsAtPosition(Vector2 pos)
        {
            for (var i = 0; i < levelItems.Count; i++)
            {
                if (levelItems[i].position == pos)
                {
                    levelItems.RemoveAt(i);
                    i--;
                }
            }
        }

        #region used to deal with player inventory

        /// <summary>
        /// The last matching potion wins; with no match, i stays null and CopyOf throws.
        /// </summary>
        public Item GetPotion(string descr)
        {
            Item i = null;
            foreach (var item in staticItems)
            {
                if (item.itemType == ItemType.Potion)
                {
                    if (item.Description == descr)
                    {
                        i = item;
                    }
                }
            }
            return Item.CopyOf(i);
        }

        /// <summary>
        /// Built directly, not through CopyOf, so its ID stays 0 and Name stays null; the amount
        /// lives in Modifier_Level.
        /// </summary>
        public Item GetGold(int value)
        {
            var r = new Item();
            r.CodeTag = "GOLD";
            r.itemType = ItemType.Gold;
            r.Modifier_Level = value;

            return r;
        }

        public Item GetFood()
        {
            var r = new Item();
            r.Name = "food";
            r.Description = "a ration of food";
            r.DescriptionLocked = false;
            r.CodeTag = "FOOD";
            r.itemType = ItemType.Food;
            return r;
        }
        #endregion
    }
}
