/*
 * Usable item asset whose getters return the animation id, sound and permanence set in the
 * inspector.
 */
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A container item class used for equipment that can equip items.
    /// </summary>
    [CreateAssetMenu(fileName = "New Flask Item", menuName = "LorroRa/Item/Flask")]
    public class ItemContainer : Item, IUsable
    {

        public string animationID;
        public AudioClip sound;
        public bool isPermanent;
        public ItemContainerType containerType;

        public string GetAnimationID()
        {
            return animationID;
        }

        public AudioClip GetSound()
        {
            return sound;
        }

        /// <summary>
        /// Fixed to false, so this item never reports itself usable in combat, whatever its
        /// inspector settings.
        /// </summary>
        public bool IsCombatUsable()
        {
            return false;
        }

        public bool IsPermanent()
        {
            return isPermanent;
        }

        public void Use(GamebookManager gm)
        {
        }
    }
}
