/*
 * Holds the status effects in an asset and finds one by id with a linear search.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Status Effect List", menuName = "LorroRa/Status Effects/Status Effect List")]
    public class StatusEffectList : ScriptableObject
    {
        public List<StatusEffect> statusEffects;

        /// <summary>
        /// Gives the first effect whose id equals the given one exactly (case-sensitive), or null
        /// when none matches.
        /// </summary>
        public StatusEffect FindStatusEffectByID(string id)
        {
            StatusEffect foundStatusEffect = null;
            foreach (StatusEffect statusEffect in statusEffects)
            {
                if (statusEffect.id.Equals(id))
                {
                    // only read for display (title, desc, image), so the list's own entry is returned
                    foundStatusEffect = statusEffect;
                    break;
                }
            }

            return foundStatusEffect;
        }
    }
}
