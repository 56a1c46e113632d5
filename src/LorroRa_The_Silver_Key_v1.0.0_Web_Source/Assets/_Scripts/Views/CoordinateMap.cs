using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A world region's map sprite under the MapView, found by its region id (player_location).
    /// Turns a world position into the map's texture space, which the minimap uses to place the player's marker.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class CoordinateMap : MonoBehaviour
    {
        // ===========================
        // Inspector fields
        // ===========================

        public string id;
        // Half the width and height of the region's minimap sprite, in its local units.
        public float horizontalMultiplier = 1f;
        public float verticalMultiplier = 1f;

        // ===========================
        // Public methods
        // ===========================

        /// <summary>
        /// The position in the map sprite's texture space: (0,0) at its bottom left corner, (1,1) at its top right.
        /// </summary>
        public Vector2 TextureSpaceUV(Vector3 worldPosition)
        {
            Bounds bounds = GetComponent<SpriteRenderer>().bounds;
            float u = bounds.size.x > 0f ? (worldPosition.x - bounds.min.x) / bounds.size.x : 0.5f;
            float v = bounds.size.y > 0f ? (worldPosition.y - bounds.min.y) / bounds.size.y : 0.5f;
            return new Vector2(u, v);
        }
    }
}
