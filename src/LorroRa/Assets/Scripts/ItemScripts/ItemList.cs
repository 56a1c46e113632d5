/*
 * Asset holding a list of item assets, with a lookup by id and a collection of spirit item ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A list of items
    /// </summary>
    [CreateAssetMenu(fileName = "Inventory List", menuName = "LorroRa/Inventory List")]
    public class ItemList : ScriptableObject
    {
        public List<Item> items;

        //we could use a directory here, but simple work arounds look ok here right.
        public Item FindItemByID(string id)
        {
            Item foundItem = null;
            foreach (Item item in items)
            {
                if (item.id.Equals(id))
                {
                    // Returns a clone of the first matching asset, so changes the caller makes
                    // don't alter the listed asset; null when no id matches.
                    foundItem = Instantiate(item);
                    break;
                }
            }

            return foundItem;
        }


        #region DLC specific

        public List<string> GetSpiritItemIDs()
        {
            var ids = new List<string>();
            foreach (var item in items)
            {
                if (item.isSpiritItem)
                {
                    // Ids are added in list order, and duplicates in the list are kept.
                    ids.Add(item.id);
                }
            }
            return ids;
        }

        #endregion
    }
}
