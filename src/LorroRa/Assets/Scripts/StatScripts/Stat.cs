using System;
using System.Collections.Generic;

namespace LorroRa
{
    /// <summary>
    /// A character stat: a base value plus the flat modifiers that items, buffs, curses and diseases add to it.
    /// Each modifier remembers its source, so that the source can take back all it gave.
    /// </summary>
    [Serializable]
    public class Stat
    {
        public int baseValue;

        protected readonly List<StatModifier> statModifiers = new List<StatModifier>();

        public Stat(int baseValue)
        {
            this.baseValue = baseValue;
        }

        /// <summary>
        /// The final value: the base with all modifiers, as the stat bounds it.
        /// </summary>
        public float Value
        {
            get { return CalculateFinalValue(); }
        }

        /// <summary>
        /// The base with all modifiers, unbounded (may fall to zero or below).
        /// </summary>
        public float ValueWithNegatives
        {
            get
            {
                float finalValue = baseValue;
                for (int i = 0; i < statModifiers.Count; i++)
                {
                    finalValue += statModifiers[i].value;
                }

                return (float)Math.Round(finalValue, 4);
            }
        }

        public void AddModifier(StatModifier mod)
        {
            statModifiers.Add(mod);
        }

        public bool RemoveAllModifiersFromSource(object source)
        {
            return statModifiers.RemoveAll(mod => mod.source == source) > 0;
        }

        /// <summary>
        /// stat is bounded with min 0: a modifier that would take it below 0 is out of bounds
        /// </summary>
        /// <param name="mod"></param>
        /// <returns></returns>
        public virtual bool IsOutOfBounds(StatModifier mod)
        {
            return ValueWithNegatives + mod.value < 0;
        }

        public bool ContainsNegativeModifier()
        {
            return statModifiers.Exists(mod => mod.value < 0);
        }

        public bool ContainsNegativeOrZeroModifier()
        {
            return statModifiers.Exists(mod => mod.value <= 0);
        }

        protected virtual float CalculateFinalValue()
        {
            return ValueWithNegatives;
        }
    }
}
