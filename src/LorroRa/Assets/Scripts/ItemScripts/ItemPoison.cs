/*
 * Consumable item asset: consuming it calls the manager's DrinkBlueLiquid, and its getters supply
 * the animation id and sound.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Potion Effect Item", menuName = "LorroRa/Item/Potion Disease Effect Item")]
    public class ItemPoison : Item, IConsumable
    {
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
            gm.DrinkBlueLiquid();
        }
    }
}
