/*
 * Holds one game item as a serializable record: map position, name and description, type and use,
 * stat modifiers, a floor range, a code tag and state flags. CopyOf builds a new Item field by
 * field, adds one to the shared totalItems counter and gives the copy that count as its ID,
 * replacing the ID it copied. SortIndex and MarkedToDrop are not copied and start at their
 * defaults.
 */
using System;
using Microsoft.Xna.Framework;


namespace rogue
{
    [Serializable()]
    public class Item
    {
        /// <summary>
        /// Shared by every Item. StaticItems.LoadContent resets it to 0, and each CopyOf call adds
        /// one before using it as the new ID, so copies made after a reset get IDs 1, 2, 3 and so
        /// on.
        /// </summary>
        static public int totalItems = 0;

        public Vector2 position;
        public string Name, Description;
        public bool DescriptionLocked;

        public ItemType itemType;
        public UseType useType;

        public int Modifier_MaxHealth,
                   Modifier_CurHealth,
                   Modifier_MaxStrength,
                   Modifier_CurStrength,
                   Modifier_MaxDefense,
                   Modifier_CurDefense,
                   Modifier_Dexterity,
                   Modifier_Luck,
                   Modifier_Level;
        /// <summary>
        /// The -1 initializer applies only to Maximum_Floor; Miniumum_Floor starts at 0.
        /// </summary>
        public int Miniumum_Floor, Maximum_Floor = -1;

        public string CodeTag; // used for accesing certain items via code

        public bool Blessed, Cursed;

        public bool NeedToBeRemoved = false;

        public int ID = 0;

        public bool Enchanted;
        public int numTimesWorn=0;

        public int SortIndex;

        public bool MarkedToDrop;

        public static Item CopyOf(Item i)
        {
            if (i == null)
                throw new Exception("Item is null!");
            totalItems++;

            var temp = new Item();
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
            temp.ID = totalItems;       
            return temp;
        }



    }
}
