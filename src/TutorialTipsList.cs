/*
 * Holds the tutorial tips in an asset, searched in list order by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Tutorial Tips List", menuName = "LorroRa/Tutorial Tips List")]
    public class TutorialTipsList : ScriptableObject
    {
        public List<TutorialTip> tips;

        /// <summary>
        /// Returns the first tip whose id matches exactly, or null when no tip has it.
        /// </summary>
        public TutorialTip FindSkillByID(string id)
        {
            TutorialTip foundTip = null;
            foreach (TutorialTip tip in tips)
            {
                if (tip.id.Equals(id))
                {
                    foundTip = tip;
                    break;
                }
            }

            return foundTip;
        }
    }
}
