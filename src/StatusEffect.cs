using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// What the player or a combat unit suffers or enjoys for a while: the base of buffs, curses and diseases,
    /// and the display entry (title, description, icon) of a combat buff in the status effect list.
    /// </summary>
    [CreateAssetMenu(fileName = "New Status Effect", menuName = "LorroRa/Status Effects/Status Effect")]
    public class StatusEffect : ScriptableObject
    {
        public string id;
        public string title;
        [TextArea]
        public string desc;
        public Sprite image;
    }
}
