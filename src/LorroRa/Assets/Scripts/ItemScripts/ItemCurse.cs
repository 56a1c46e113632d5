/*
 * Usable cursed item asset whose getters return the sound, animation id, permanence and combat
 * flag set in the inspector.
 */
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A class for cursed items (Laquer box and I of Hegemon)
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "New Cursed Item", menuName = "LorroRa/Item/Cursed Item")]
    public class ItemCurse : Item, IUsable
    {

        public bool isPermanent;
        public bool isCombatUsable;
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

        public bool IsPermanent()
        {
            return isPermanent;
        }

        public bool IsCombatUsable()
        {
            return isCombatUsable;
        }

        public void Use(GamebookManager gm)
        {
            // Using it always calls the manager's OpenLacquerBox, whatever the item's id, so every
            // asset of this type triggers the same call.
            gm.OpenLacquerBox();
        }
    }

}
