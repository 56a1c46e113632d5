/*
 * Editor asset listing curses and handing out separate copies by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Curse List", menuName = "LorroRa/Status Effects/Curse List")]
    public class CurseList : ScriptableObject
    {
        public List<Curse> curses;

        /// <summary>
        /// Each match is cloned, so two calls with the same id return different objects; since
        /// Curse.Remove matches modifiers by source, the copy used to apply a curse must be kept to
        /// remove it. Null on a miss.
        /// </summary>
        public Curse FindItemByID(string id)
        {
            Curse foundCurse = null;
            foreach (Curse curse in curses)
            {
                if (curse.id.Equals(id))
                {
                    // this fixes the buffes being modified while the original SO list itself doesnt
                    foundCurse = Instantiate(curse);
                    break;
                }
            }

            return foundCurse;
        }

    }
}
