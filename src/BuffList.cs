/*
 * Editor asset holding buff effects and handing out a fresh copy of one by its id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Buff List", menuName = "LorroRa/Status Effects/Buff List")]
    public class BuffList : ScriptableObject
    {
        public List<BuffEffect> buffEffects;

        /// <summary>
        /// Linear scan that stops at the first exact id match and clones it with Instantiate, or
        /// returns null when nothing matches; each call yields a separate object, so changes to its
        /// fields leave the listed asset untouched.
        /// </summary>
        public BuffEffect FindItemByID(string id)
        {
            BuffEffect foundBuff = null;
            foreach(BuffEffect buff in buffEffects)
            {
                if(buff.id.Equals(id))
                {
                    // this fixes the buffes being modified while the original SO list itself doesnt
                    foundBuff = Instantiate(buff);
                    break;
                }
            }

            return foundBuff;
        }
    }    
}
