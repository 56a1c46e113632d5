using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// This class is used to store information about consumable medical items.
    /// </summary>
    [CreateAssetMenu(fileName = "New Medical Item", menuName = "LorroRa/Item/Medical Item")]
    public class ItemMedical : Item, IConsumable
    {

        public int healValue;
        public bool curesPoison;
        public bool curesDiseases;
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
            if (curesPoison)
            {
                gm.RemovePoisonedStatus();
            }
            if (curesDiseases)
            {
                gm.RemoveAllDiseases();
            }
            //set the stamina using base value to avoid issues with top stamina. Clamp the value to top stamina
            gm.character.stamina.baseValue += healValue;
            gm.character.stamina.baseValue = Mathf.Clamp(gm.character.stamina.baseValue, 0, (int)gm.character.max_stamina.Value);
            //set the value to the clamp value        
            gm.SetValue("stamina", gm.character.stamina.baseValue);
        }
    }
}
