using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class that contains all the Papyrus in the game.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "Papyrus List", menuName = "LorroRa/Papyrus/Papyrus List")]
    public class PapyrusList : ScriptableObject
    {
        public List<Papyrus> papyri;

        //we could use a dictionary here, but simple work arounds look ok right.
        public Papyrus FindPapyrusByID(string id)
        {
            Papyrus foundPapyrus = null;
            foreach (Papyrus papyrus in papyri)
            {
                if (papyrus.id.Equals(id))
                {
                    foundPapyrus = Instantiate(papyrus);
                    break;
                }
            }

            return foundPapyrus;
        }
    }
}
