using System;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A tutorial hint: shown once when the story or combat first meets its id, and listed by topic in the extras.
    /// </summary>
    [Serializable]
    public class TutorialTip
    {
        public string id; // e.g. hint_towns
        public TipType title;
        [TextArea]
        public string Desc;
    }
}
