using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class used to store a ship's properties
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "New Ship", menuName = "LorroRa/Item/Ship")]
    public class ItemShip : Item
    {

        public int Capacity;

    }
}
