/*
 * Gives potion items distinct colour names from a table of six and applies a potion's effect to
 * the player when it is drunk. RandomizePotions and GetPotionName hand out each name at most once
 * per object. UsePotion runs the effect for the CodeTag, then lifts the description lock on every
 * potion with that tag in the master list, the level and the inventory, so drinking one identifies
 * its kind everywhere. It does not remove the potion itself.
 */
using System.Collections.Generic;

namespace rogue
{
    public class Potions
    {
        private Main main;
        private IMessageDisplay messageDisplay;

        bool[] potion_name_used = new bool[6];
        string[] potion_name = new string[6]; // holds all possible potion names

        public Potions(Main m)
        {
            main = m;
            messageDisplay = (IMessageDisplay)m.screenManager.Game.Services.GetService(typeof(IMessageDisplay));
            InitPotionNames();
        }

        #region Potions
        public void RandomizePotions(List<Item> potions)
        {
            foreach (var item in potions)
            {
                if (item.itemType == ItemType.Potion)
                {
                    item.Name = GetPotionName();
                }
            }
        }

        string GetPotionName()
        {
            // Next(0, 6) gives 0 to 5; a taken index is redrawn by recursion.
            var i = main.random.Next(0, potion_name.Length);

            if (this.potion_name_used[i])
            {
                return this.GetPotionName();
            }
            else
            {
                this.potion_name_used[i] = true;
                return this.potion_name[i];
            }
        }

        void InitPotionNames()
        {
            potion_name[0] = "red potion";
            potion_name_used[0] = false;
            potion_name[1] = "blue potion";
            potion_name_used[1] = false;
            potion_name[2] = "green potion";
            potion_name_used[2] = false;
            potion_name[3] = "purple potion";
            potion_name_used[3] = false;
            potion_name[4] = "white potion";
            potion_name_used[4] = false;
            potion_name[5] = "beign potion";
            potion_name_used[5] = false;
        }

        public void UsePotion(Item i)
        {
            // An unknown tag has no effect but still reaches the identifying loops below.
            switch (i.CodeTag)
            {
                case "pheal":
                    Heal();
                    break;
                case "pgreatheal":
                    GreatHeal();
                    break;
                case "ppoison":
                    Poison();
                    break;
                case "pskill":
                    Skill();
                    break;
                case "ppstrength":
                    Strength();
                    break;
            }
            foreach (var item in main.staticItems.staticItems)
            {
                if (item.itemType == ItemType.Potion)
                    if (item.CodeTag == i.CodeTag)
                        item.DescriptionLocked = false;
            }
            foreach (var item in main.staticItems.levelItems)
            {
                if (item.itemType == ItemType.Potion)
                    if (item.CodeTag == i.CodeTag)
                        item.DescriptionLocked = false;
            }
            foreach (var item in main.player.ItemsCarried)
            {
                if (item.itemType == ItemType.Potion)
                    if (item.CodeTag == i.CodeTag)
                        item.DescriptionLocked = false;
            }
        }

        /// <summary>
        /// Adds 30, then caps at MaxHealth: 25 of 40 becomes 55, then 40.
        /// </summary>
        void GreatHeal()
        {
            main.player.CurHealth += 30;
            if (main.player.CurHealth > main.player.MaxHealth)
                main.player.CurHealth = main.player.MaxHealth;
            messageDisplay.ShowMessage("you feel much better");
        }
        void Heal()
        {
            // Works the same way as GreatHeal, with 10.
            main.player.CurHealth += 10;
            if (main.player.CurHealth > main.player.MaxHealth)
                main.player.CurHealth = main.player.MaxHealth;
            messageDisplay.ShowMessage("you begin to feel better");
        }
        void Poison()
        {
            // Next(3, 5) yields 3 or 4, so the loss is 30% or 40% of MaxHealth, truncated:
            // MaxHealth 25 loses 7 or 10. Health is not floored at zero here.
            main.player.CurHealth -= (int)(main.player.MaxHealth * (main.random.Next(3, 5) * 0.1f));
            messageDisplay.ShowMessage("you begin to feel sick");
            main.player.LastHurtyThing = "poison";
        }

        void Strength()
        {
            // Raises both max and current strength by one, so the gap between them is unchanged.
            main.player.MaxStrength++;
            main.player.CurStrength++;
            messageDisplay.ShowMessage("you feel stronger");
        }
        void Skill()
        {
            // Sets Experience rather than adding to it, so a higher current value would be lowered
            // to one past ExperienceToNextLevel.
            main.player.Experience = main.player.ExperienceToNextLevel + 1;
            messageDisplay.ShowMessage("you suddenly feel much more skillful");
        }
        #endregion
    }
}
