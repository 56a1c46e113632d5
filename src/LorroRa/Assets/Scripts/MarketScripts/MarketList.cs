using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Saves a list of items that will be traded in the town market section.
    /// </summary>
    [CreateAssetMenu(fileName = "Market List", menuName = "LorroRa/Market List")]
    public class MarketList : ScriptableObject
    {
        public List<ItemSellBuy> items;
    }
}
