/*
 * Runs a paid forge that trades an equipable item for a random item from rewardList whose highest
 * attribute bonus is one step above or below the offered item's. CanAddItem decides which items
 * may be offered. EnchantItem rolls for failure and direction, then a helper shuffles the list and
 * picks the first match in the same armor or non-armor category. Subclasses override EnchantItem
 * and CanAddItem and keep the lookup helpers.
 */
using System;
using System.Linq;

namespace LorroRa
{
    public class ForgeModel
    {
        protected ItemList rewardList;
        /// <summary>
        /// Shared by all forge instances and used only to shuffle the reward pool.
        /// </summary>
        private static System.Random rng = new Random();

        public int Price = 200;

        public ForgeModel(ItemList itemList)
        {
            this.rewardList = itemList;
        }

        public virtual bool EnchantItem(ItemEquipable item, out ItemEquipable reward)
        {
            reward = null;
            var treshold = DiceProbabilityHelper.Roll(2);
            var strength = DiceProbabilityHelper.Roll(2);
            var combatBonus = item.GetMaxAttributeBonus();

            // A threshold of 6 or less fails and leaves reward null.
            if (treshold <= 6)
                return false;

            // The upgrade happens when the second roll beats the item's bonus, which also grants
            // the achievement. For example, bonus 3 with strength 5 seeks a bonus-4 item, while
            // strength 3 or less seeks a bonus-2 item.
            if (combatBonus < strength)
            {
                MonoSingleton<GamebookManager>.Instance.AddAch("ACH_ARMS_RACE");
                reward = GetHigherReward(combatBonus, item.equipmentType);
                // Returns true even when no matching item was found, so reward can still be null.
                return true;
            }

            reward = GetLowerReward(combatBonus, item.equipmentType);
            return true;
        }

        public virtual bool CanAddItem(Item item, int amount = 1)
        {
            if (item == null)
                return false;

            if (!(item is ItemEquipable))
                return false;

            // Mythical items, items with bonus 7 or more, and anything that is neither a weapon
            // nor armor are refused.
            if (item.rarity == FrameType.Mythical)
                return false;

            if ((item as ItemEquipable).GetMaxAttributeBonus() >= 7)
                return false;

            return item is Weapon || (item as ItemEquipable).equipmentType == EquipmentType.Armor;
        }

        protected ItemEquipable GetHigherReward(int combatBonus, EquipmentType type)
        {
            ItemEquipable reward = null;

            // Random sort keys put the pool in random order, so the first match below is a random
            // pick among equal candidates.
            var orderedItems = rewardList.items.OrderBy(a => rng.Next()).ToList();
            foreach (Item item in orderedItems)
            {
                // Items flagged isAkatsurai are skipped unless the GamebookManager reports that
                // DLC as available.
                if (MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC() || !item.isAkatsurai)
                {
                    if ((item as ItemEquipable).GetMaxAttributeBonus() == combatBonus + 1)
                    {
                        // Armor requests match only armor, and every other type matches any
                        // non-armor item.
                        if (type == EquipmentType.Armor && (item as ItemEquipable).equipmentType == EquipmentType.Armor)
                        {
                            reward = item as ItemEquipable;
                            break;
                        }
                        else if (type != EquipmentType.Armor && (item as ItemEquipable).equipmentType != EquipmentType.Armor)
                        {
                            reward = item as ItemEquipable;
                            break;
                        }
                    }
                }
            }
            return reward;
        }

        /// <summary>
        /// Same search as GetHigherReward, but targets combatBonus - 1. It returns null if nothing
        /// matches.
        /// </summary>
        protected ItemEquipable GetLowerReward(int combatBonus, EquipmentType type)
        {
            ItemEquipable reward = null;

            var orderedItems = rewardList.items.OrderBy(a => rng.Next()).ToList();
            foreach (Item item in orderedItems)
            {
                if (MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC() || !item.isAkatsurai)
                {
                    if ((item as ItemEquipable).GetMaxAttributeBonus() == combatBonus - 1)
                    {
                        if (type == EquipmentType.Armor && (item as ItemEquipable).equipmentType == EquipmentType.Armor)
                        {
                            reward = item as ItemEquipable;
                            break;
                        }
                        else if (type != EquipmentType.Armor && (item as ItemEquipable).equipmentType != EquipmentType.Armor)
                        {
                            reward = item as ItemEquipable;
                            break;
                        }
                    }
                }
            }
            return reward;
        }
    }
}
