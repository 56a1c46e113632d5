/*
 * Shows or hides a slot's frame and sets its colour. SetHighlight changes only the colour and
 * SetVisible only whether the frame is shown, so callers set both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The coloured frame around a slot: the active weapon (yellow), a slot that accepts the dragged item (blue), an error (red).
    /// </summary>
    public class ItemSlotHighlight : MonoBehaviour
    {
        [SerializeField] Image highlight;
        /// <summary>
        /// These initializers are only defaults: values saved in the inspector take their place.
        /// </summary>
        [SerializeField] Color yellow = new Color32(232, 168, 116, 255);
        [SerializeField] Color green = new Color32(104, 181, 99, 255);
        [SerializeField] Color blue = new Color32(65, 162, 244, 255);
        [SerializeField] Color red = new Color32(236, 78, 46, 255);
        bool isVisible;

        void Awake()
        {
            if (highlight != null)
            {
                // isVisible is false unless SetVisible ran before Awake, so the frame starts
                // hidden and a visibility set earlier is kept.
                highlight.enabled = isVisible;
            }
        }

        public void SetHighlight(HighlightColor highlightColor)
        {
            if (highlight == null)
            {
                return;
            }

            // An enum value with no case leaves the previous colour in place.
            switch (highlightColor)
            {
                case HighlightColor.Yellow:
                    highlight.color = yellow;
                    break;
                case HighlightColor.Green:
                    highlight.color = green;
                    break;
                case HighlightColor.Blue:
                    highlight.color = blue;
                    break;
                case HighlightColor.Red:
                    highlight.color = red;
                    break;
            }
        }

        public void SetVisible(bool isVisible)
        {
            this.isVisible = isVisible;
            if (highlight != null)
            {
                highlight.enabled = isVisible;
            }
        }
    }
}
