/*
 * Forge variant with a price of 150 that accepts only weapons whose highest attribute bonus is
 * below 4. It enchants them by adding one Roll(2) result to that bonus, and reuses the base
 * class's reward lookups over the same reward list.
 */
using System;

namespace LorroRa
{
    public class ForgeDunpalaModel : ForgeModel
    {
        private static System.Random rng = new Random();

        public ForgeDunpalaModel(ItemList itemList) : base(itemList)
        {
            this.rewardList = itemList;
            this.Price = 150;
        }

        public override bool EnchantItem(ItemEquipable item, out ItemEquipable reward)
        {
            reward = null;
            var treshold = DiceProbabilityHelper.Roll(2);
            var strength = item.GetMaxAttributeBonus();
            var result = treshold + strength;

            if (treshold >= 12)
                return false;

            // Low sums raise the bonus: a roll of 5 with bonus 3 gives 8, so a bonus-4 reward is
            // sought. A roll of 9 with bonus 2 gives 11, so a bonus-1 reward is sought.
            if(result >= 2 && result <= 9)
            {
                reward = GetHigherReward(strength, item.equipmentType);
                return true;
            }                  

            reward = GetLowerReward(strength, item.equipmentType);
            return true;
        }

        public override bool CanAddItem(Item item, int amount = 1)
        {
            if (item == null)
                return false;

            if (!(item is ItemEquipable))
                return false;

            if ((item as ItemEquipable).GetMaxAttributeBonus() >= 4)
                return false;

            return item is Weapon;
        }
    }
}
