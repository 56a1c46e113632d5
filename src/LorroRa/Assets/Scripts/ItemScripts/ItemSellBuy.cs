using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class used to store item buy and sell properties.
    /// </summary>
    [System.Serializable]
    public class ItemSellBuy
    {
        [SerializeField] private Item item;
        [SerializeField] private int buyValue;
        [SerializeField] private int sellValue;

    }
}
