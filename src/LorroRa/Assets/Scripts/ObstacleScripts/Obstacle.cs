/*
 * Data asset describing one obstacle: its sprite, size and animation flags, a hex direction
 * offset, and its title and description text.
 */
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Stores an obstacle data.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "Obstacle", menuName = "LorroRa/Obstacle")]
    public class Obstacle : ScriptableObject
    {
        public Sprite image;
        public bool isOversized;
        public HexDirection hexOffset;
        public string title;
        [TextArea]
        public string desc;
        public bool isAnimated;
    }
}
