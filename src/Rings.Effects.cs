/*
 * Applies and reverses ring effects on the player and names rings at new game. EquipRing and
 * UnequipRing call DoRing with +1 or -1, and DoRing picks a stat method by CodeTag. Each stat
 * method scales its change by that sign, so unequipping undoes what equipping did. DoRing then
 * unlocks the description of every item sharing the ring's CodeTag in the carried items and both
 * level item lists. RandomizeRings gives rings gem names drawn without repeats.
 */
using System.Collections.Generic;
namespace rogue
{
    public partial class Rings
    {

        public void EquipRing(Item ring)
        {
            // Only equipping counts toward numTimesWorn; the equip message comes from the stat
            // method instead.
            ring.numTimesWorn++;
            DoRing(ring, 1);
        }
        public void UnequipRing(Item ring)
        {
            main.messageDisplay.ShowMessage("took off the " + ring.Name);
            DoRing(ring, -1);
        }
        private void DoRing(Item ring, int dir)
        {
            switch (ring.CodeTag)
            {
                case "rstr":
                    Strength(dir);
                    break;
                case "ragl":
                    Agility(dir);
                    break;
                case "rdef":
                    Defense(dir);
                    break;
                case "rpoison":
                    Poison(dir);
                    break;
                // An unknown CodeTag changes no stats but still unlocks descriptions below.
                default : break;
            }
            ring.DescriptionLocked = false;
            foreach (Item i in main.player.ItemsCarried)
            {
                if (i.CodeTag == ring.CodeTag)
                    i.DescriptionLocked = false;
            }
            foreach (Item i in main.level.staticItems.levelItems)
            {
                if (i.CodeTag == ring.CodeTag)
                    i.DescriptionLocked = false;
            }
            foreach (Item i in main.level.staticItems.staticItems)
            {
                if (i.CodeTag == ring.CodeTag)
                    i.DescriptionLocked = false;
            }
        }
        private void Agility(int dir)
        {
            if(dir > 0)
                main.messageDisplay.ShowMessage("you feel much more agile");
            main.player.Agility += 2 * dir;
        }
        private void Defense(int dir)
        {
            if (dir > 0)
                main.messageDisplay.ShowMessage("you feel much safer");
            // Max and current move together, so equipping adds 3 to both and removing takes 3 from
            // both.
            main.player.MaxDefense += 3 * dir;
            main.player.CurDefense += 3 * dir;
        }
        private void Poison(int dir)
        {
            if (dir > 0)
                main.messageDisplay.ShowMessage("you feel very weak");
            // The signs are flipped here: equipping subtracts 2 from maximum and current strength
            // and defense, and unequipping adds them back.
            main.player.MaxStrength -= 2 * dir;
            main.player.CurStrength -= 2 * dir;
            main.player.MaxDefense -= 2 * dir;
            main.player.CurDefense -= 2 * dir;
        }
        private void Strength(int dir)
        {
            if (dir > 0)
                main.messageDisplay.ShowMessage("you feel much stronger");
            main.player.CurStrength += 3 * dir;
            main.player.MaxStrength += 3 * dir;
        }
        /// <summary>
        /// called on new game. Poison rings are always cursed, whatever gem name they receive.
        /// Besides being renamed, each ring is locked so its description stays hidden until it
        /// is identified.
        /// </summary>
        public void RandomizeRings(List<Item> rings)
        {
            foreach (Item i in rings)
            {
                if (i.itemType == ItemType.Ring)
                {
                    // Each ring gets its own draw, and RandomRingName rejects names already on a
                    // ring in the list, so the renamed rings end up with different names.
                    i.Name = RandomRingName(rings);
                    i.DescriptionLocked = true;
                    if (i.CodeTag == "rpoison")
                        i.Cursed = true;
                }
            }
        }

        private string RandomRingName(List<Item> rings)
        {
            string name = "";
            // Next(0, 5) returns 0 to 4, one per case below.
            int rnd = main.random.Next(0, 5);
            switch (rnd)
            {
                case 0:
                    name = "ruby";
                    break;
                case 1:
                    name = "azure";
                    break;
                case 2:
                    name = "opal";
                    break;
                case 3:
                    name = "diamond";
                    break;
                case 4:
                    name = "gold";
                    break;

            }
            name += " ring";
            // If any ring in the list already holds the drawn name, the method recurses for a
            // fresh draw; with ruby and opal taken, drawing 2 gives "opal ring" and it draws
            // again.
            foreach (Item i in rings)
                if (i.itemType == ItemType.Ring && i.Name == name)
                    return RandomRingName(rings);
            return name;
        }
    }
}
