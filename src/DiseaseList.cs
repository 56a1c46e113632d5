/*
 * Editor asset listing diseases and returning a cloned one by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Disease List", menuName = "LorroRa/Status Effects/Disease List")]
    public class DiseaseList : ScriptableObject
    {
        public List<Disease> diseases;

        /// <summary>
        /// Clones the first exact id match; keep the returned instance, since Disease.Remove finds
        /// its modifiers by that instance as source. Returns null when no id matches.
        /// </summary>
        public Disease FindItemByID(string id)
        {
            Disease foundDisease = null;
            foreach (Disease disease in diseases)
            {
                if (disease.id.Equals(id))
                {
                    // this fixes the buffes being modified while the original SO list itself doesnt
                    foundDisease = Instantiate(disease);
                    break;
                }
            }

            return foundDisease;
        }
    }
}
