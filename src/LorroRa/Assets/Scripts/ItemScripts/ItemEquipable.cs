/*
 * Equipment item asset that turns its attribute list into stat modifiers on a character. Equip
 * adds one modifier per attribute, tagged with this instance as its source. Unequip strips every
 * modifier from that source, so both calls must be made on the same instance. When any stat
 * touched is MaxStamina, the manager's stamina top-up runs once after the loop. The bonus getters
 * only read attributes, with a special case for the sacrosanct_sword id.
 */
using System.Collections.Generic;
using UnityEngine;
using LorroRa;

namespace LorroRa
{
    /// <summary>
    /// A class for item that can be equipped. 
    /// </summary>
    /// 
    [CreateAssetMenu(fileName = "New Equipable Item", menuName = "LorroRa/Item/Equipable")]
    public class ItemEquipable : Item
    {

        [Header("Equipment Settings")]
        public EquipmentType equipmentType;
        public Attribute[] attributes;
        /// <summary>
        /// Lower-case labels counted by GetMaxAttributeBonus; this one list is shared by every
        /// equipment asset.
        /// </summary>
        public static readonly List<string> AbilityType = new List<string>
        {
            "defence",
            "combat",
            "scouting",
            "thievery",
            "sanctity",
            "magic",
            "charisma"
        };

        public virtual void Equip(PlayerCharacter character)
        {
            var needsTopStaminaAdjust = false;

            foreach (var attribute in attributes)
            {
                var attLabel = attribute.GetLabel();
                var stat = character.GetStatByLabel(attLabel);
                var value = attribute.GetValue();

                // This label check is case-sensitive, unlike the bonus getters. The sword's combat
                // value follows sanctity: a current sanctity of 2 or less gives 1, otherwise the
                // base sanctity is halved with integer division, e.g. base 7 gives 3.
                if (IsSacrosanctSword() && attLabel.Equals("combat"))
                {
                    value = character.sanctity.Value <= 2 ? 1 : character.sanctity.baseValue / 2;
                }

                if (stat is MaxStamina)
                {
                    needsTopStaminaAdjust = true;
                }

                stat.AddModifier(new StatModifier(value, this));
            }

            // Runs after every modifier is added, so the top-up sees the final maximum.
            if (needsTopStaminaAdjust)
            {
                GamebookManager.Instance.AdjustStaminaToMax();
            }
        }
        public virtual void Unequip(PlayerCharacter character)
        {
            var needsTopStaminaAdjust = false;
            foreach (var attribute in attributes)
            {
                var attLabel = attribute.GetLabel();
                var stat = character.GetStatByLabel(attLabel);

                // Removes all of this item's modifiers on the stat at once, so a second attribute
                // with the same label finds nothing left to remove.
                stat.RemoveAllModifiersFromSource(this);

                if (stat is MaxStamina)
                {
                    needsTopStaminaAdjust = true;
                }
            }
            if (needsTopStaminaAdjust)
            {
                GamebookManager.Instance.AdjustStaminaToMax();
            }
        }

        public int GetDefenceBonus()
        {
            var defenceBonus = 0;
            foreach (var attribute in attributes)
            {

                // Keeps the largest defence value, with the label matched case-insensitively.
                // Because it starts from 0, only positive values count, e.g. defence 2 and 5 give
                // 5.
                if (attribute.GetLabel().ToLower().Equals("defence"))
                {
                    var defenceValue = attribute.GetValue();
                    if (defenceBonus < defenceValue)
                    {
                        defenceBonus = defenceValue;
                    }
                }
            }
            return defenceBonus;
        }

        public int GetMaxAttributeBonus()
        {
            var attributeBonus = 0;
            foreach (var attribute in attributes)
            {

                if (AbilityType.Contains(attribute.GetLabel().ToLower()))
                {
                    var defenceValue = attribute.GetValue();
                    if (attributeBonus < defenceValue)
                    {
                        attributeBonus = defenceValue;
                    }
                }
            }
            return attributeBonus;
        }

        public int GetCombatBonus()
        {
            // Fixed at 4 for the sword, ignoring its attributes. Otherwise the first combat
            // attribute wins, not the largest.
            if (IsSacrosanctSword())
                return 4;

            foreach (var attribute in attributes)
            {
                if (attribute.GetLabel().ToLower() == "combat")
                {
                    return attribute.GetValue();
                }
            }
            return 0;
        }


        public bool IsSacrosanctSword()
        {
            return id.Equals("sacrosanct_sword");
        }
    }
}
