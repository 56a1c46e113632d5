/*
 * Holds the UI references for one ship manifest row. ShipManifest fills the texts and background,
 * and uses redColor for ships at sea.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class ShipEntryView : MonoBehaviour
    {
        public Text type;
        public Text crewQuality;
        public Text capacity;
        public Text cargo;
        public Text dockedAt;
        public Sprite highlightedRow;
        public Image background;
        public Color redColor = new Color32(236, 78, 46, 255);
    }
}
