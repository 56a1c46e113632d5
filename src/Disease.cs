/*
 * Status effect that turns each attribute into a stat modifier sourced from this disease instance;
 * Remove strips all modifiers from that source on the same stats, so it needs the very instance
 * that was applied.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Disease", menuName = "LorroRa/Status Effects/Diseases")]
    public class Disease : StatusEffect
    {
        public Attribute[] attributes;

        public void Apply(PlayerCharacter character)
        {
            foreach (Attribute attribute in attributes)
            {
                Stat stat = character.GetStatByLabel(attribute.GetLabel());
                StatModifier statModifier = new StatModifier(attribute.GetValue(), this);
                // An out-of-bounds modifier is skipped with a warning and the loop goes on, so a
                // disease can end up partly applied.
                if(stat.IsOutOfBounds(statModifier))
                {
                    Debug.LogWarning("Stats modifier is out of bounds and won't be applied!");
                } else
                {
                    stat.AddModifier(statModifier);
                }
            }
        }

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
