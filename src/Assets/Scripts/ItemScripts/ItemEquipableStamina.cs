using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// This is an equippable item that affects stamina. Used for Breastplate, Armor Of Huor, Whistle of Summoning, Pendant Of Litch Queen, Necklace Of Pearls and Ring Of Zhim.
    /// </summary>
    [CreateAssetMenu(fileName = "New Stamina Equipable Item", menuName = "LorroRa/Item/EquipableStamina")]
    public class ItemEquipableStamina : ItemEquipable
    {
    }
}
