/*
 * Status effect that turns each attribute into a stat modifier on the player, with this curse
 * instance as the source; Remove strips modifiers by that source, so it must be called on the
 * instance that was applied.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Curse", menuName = "LorroRa/Status Effects/Curses")]
    public class Curse : StatusEffect
    {
        public Attribute[] attributes;

        public void Apply(PlayerCharacter character)
        {
            // Crazed vim is skipped entirely during spirit combat; the null check lets Apply run
            // when no combat controller exists.
            if (CombatController.Instance != null && CombatController.Instance.IsSpiritCombat() && id.Equals("crazed_vim_curse"))
            {
                return;
            }

            foreach (Attribute attribute in attributes)
            {
                Stat stat = character.GetStatByLabel(attribute.GetLabel());
                StatModifier statModifier = new StatModifier(attribute.GetValue(), this);
                // An out-of-bounds modifier is skipped with a warning while the remaining
                // attributes still apply.
                if (stat.IsOutOfBounds(statModifier))
                {
                    Debug.LogWarning("Stats modifier is out of bounds and won't be applied!");
                }
                else
                {
                    stat.AddModifier(statModifier);
                }
            }
        }

        /// <summary>
        /// Has no spirit-combat check and clears this source's modifiers from every attribute's
        /// stat.
        /// </summary>
        public void Remove(PlayerCharacter character)
        {
            foreach (Attribute attribute in attributes)
            {
                Stat stat = character.GetStatByLabel(attribute.GetLabel());
                stat.RemoveAllModifiersFromSource(this);
            }
        }

    }
}
