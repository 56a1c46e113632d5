/*
 * Usable item asset whose getters return the sound, animation id, permanence and combat flag set
 * for each asset in the inspector.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Examine Item", menuName = "LorroRa/Item/Examine Item")]
    public class ItemMap : Item, IUsable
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

        }
    }
}
