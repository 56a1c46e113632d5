/*
 * Holds a world map type together with its MapChoiceView entries as serialized inspector data.
 */
using UnityEngine;

namespace LorroRa
{
    public class WorldMapActiveView : MonoBehaviour
    {
        public WorldMapType type;
        public MapChoiceView[] mapChoices;
    }
}
