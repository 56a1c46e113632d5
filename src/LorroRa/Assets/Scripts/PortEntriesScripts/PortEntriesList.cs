using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Contains a list of port entries data.
    /// </summary>
    [CreateAssetMenu(fileName = "Port Entries List", menuName = "LorroRa/Port Entries List")]
    public class PortEntriesList : ScriptableObject
    {
        public List<PortEntries> portEntries;

        //we could use a directory here, but simple work arounds look ok here right.
        public PortEntries FindItemByID(string id)
        {
            PortEntries foundItem = null;
            foreach (PortEntries item in portEntries)
            {
                if (item.city_name.Equals(id))
                {
                    foundItem = Instantiate(item);
                    break;
                }
            }

            return foundItem;
        }
        
       
    }
}
