/*
 * Holds the editor-authored data for one basic attack as public fields: display title and
 * description, icon, animation identifier, range type and the sound clip to play.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Basic Attack", menuName = "LorroRa/Attacks")]
    public class AttackData : ScriptableObject
    {
        public string title; // 'Fast Blow', 'Powered Blow'...
        public string desc;
        public Sprite icon;
        public string animationID;
        public RangeType rangeType;
        public AudioClip audioID;

        /// <summary>
        /// Replaces all six fields in one call, so a caller can fill an attack asset in code; every
        /// argument overwrites the current value, null ones included.
        /// </summary>
        public void SetAttackData(string title, string desc, Sprite icon, string animationID, RangeType rangeType, AudioClip audioID)
        {
            this.title = title;
            this.desc = desc;
            this.icon = icon;
            this.animationID = animationID;
            this.rangeType = rangeType;
            this.audioID = audioID;
        }
    }
}
