using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// The town prefabs, found by their town knot.
    /// </summary>
    [CreateAssetMenu(fileName = "Town View List", menuName = "LorroRa/Town View List")]
    public class TownViewList : ScriptableObject
    {
        public List<TownView> towns;

        // returns the prefab itself: the caller instantiates it
        public TownView FindItemByID(string id)
        {
            TownView foundTown = null;
            foreach (TownView town in towns)
            {
                if (town.townKnot.Equals(id))
                {
                    foundTown = town;
                    break;
                }
            }

            return foundTown;
        }
    }
}
