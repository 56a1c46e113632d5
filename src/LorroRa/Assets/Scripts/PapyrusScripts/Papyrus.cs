using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class used to store a Papyrus casette image and associated text.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "Papyrus", menuName = "LorroRa/Papyrus/New Papyrus")]
    public class Papyrus : ScriptableObject
    {
        public string id;
        public Sprite icon;
        public string title;
    }
}
