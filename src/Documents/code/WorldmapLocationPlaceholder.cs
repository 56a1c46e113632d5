/*
 * Tags a map object with a WorldMapType so that WorldmapView can scroll to it.
 */
using UnityEngine;

namespace LorroRa
{
    public class WorldmapLocationPlaceholder : MonoBehaviour
    {
        public WorldMapType type;
    }
}
