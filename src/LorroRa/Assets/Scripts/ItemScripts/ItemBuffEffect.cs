/*
 * A consumable asset that grants a timed buff by its id. Through IConsumable it also gives the
 * sound and animation id to use when it is consumed.
 */
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A temporary effect item class (drinks, potions, etc..)
    /// </summary>
    [CreateAssetMenu(fileName = "New Potion Effect Item", menuName = "LorroRa/Item/Potion Temp Effect Item")]
    public class ItemBuffEffect : Item, IConsumable
    {

        public BuffEffect Buff;
        public string animationID;
        public AudioClip sound;

        public AudioClip GetSound()
        {
            return sound;
        }

        public string GetAnimationID()
        {
            return animationID;
        }

        public void Consume(GamebookManager gm)
        {
            // Buffs do not stack: if the character already has this buff id, only a warning is
            // logged and the current buff is left as it is.
            if (gm.CharacterHasBuff(Buff.id))
                Debug.LogWarning("Already has temp effect: " + Buff.name);
            else
                gm.AddBuff(Buff.id);
        }
    }
}
