/*
 * Usable item asset carrying a BuffEffect along with the usual usable settings. Its getters return
 * the sound, animation id, permanence and combat flag set in the inspector.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Usable Effect Item", menuName = "LorroRa/Item/Usable Effect Item")]
    public class ItemUsableBuffEffect : Item, IUsable
    {
        //buff
        public BuffEffect Buff;
        //usable
        public bool isPermanent;
        /// <summary>
        /// Returned by IsCombatUsable, so each asset decides whether it may be used during a fight.
        /// </summary>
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
        }
    }
}
