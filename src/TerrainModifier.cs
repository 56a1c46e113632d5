using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Stores a terrain modifier data: what covers some hexagons of the combat map and slows down who walks on it.
    /// </summary>
    [CreateAssetMenu(fileName = "Terrain Modifier", menuName = "LorroRa/Terrain Modifier")]
    public class TerrainModifier : ScriptableObject
    {
        public Sprite image;
        public string title;
        [TextArea]
        public string desc;
        public int amount; // how many hexagons it covers
        /// <summary>
        /// Plain data with no validation, so zero or negative values set in the inspector pass
        /// through as they are.
        /// </summary>
        public int movementSpeedCost;
        public bool isAnimated;
    }
}
