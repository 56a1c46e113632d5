using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// An equipable weapon: how it strikes (melee or ranged), the animation and sound of its attack.
    /// For a ranged weapon the animation id is also the id of the ammunition it shoots.
    /// </summary>
    [CreateAssetMenu(fileName = "New Weapon", menuName = "LorroRa/Item/Weapon")]
    public class Weapon : ItemEquipable
    {
        [Header("Weapon Settings")]
        public RangeType rangeType;
        [SerializeField] private string weaponType = ""; // e.g. sword, dagger, bow, crossbow, sling
        public string animationID;
        public AudioClip sound;

        public string GetWeaponType()
        {
            return weaponType;
        }
    }
}
