using System;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Custom stat class to show the characters max stamina in reference to the inventory items that can change that stat.
    /// </summary>
    [Serializable]
    public class MaxStamina : Stat
    {
        public MaxStamina(int baseValue) : base(baseValue)
        {
        }

        /// <summary>
        /// stamina is bounded with min 0
        /// </summary>
        /// <param name="mod"></param>
        /// <returns></returns>
        public override bool IsOutOfBounds(StatModifier mod)
        {
            return false;
        }

        protected override float CalculateFinalValue()
        {
            float finalValue = baseValue;
            for (int i = 0; i < statModifiers.Count; i++)
            {
                finalValue += statModifiers[i].value;
            }
            //avoid 0
            if (finalValue <= 0)
            {
                return 1;
            }

            return (float)Math.Round(finalValue, 4);
        }
    }
}
