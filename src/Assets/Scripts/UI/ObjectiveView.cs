/*
 * A single objective row whose text and icon are filled in by the objectives views. SetVisible
 * fades the whole row through its CanvasGroup alpha, and SetIconVisible fades only the icon, doing
 * nothing when no image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorroRa
{
    [RequireComponent(typeof(CanvasGroup))]
    public class ObjectiveView : MonoBehaviour
    {

        [SerializeField]
        private CanvasGroup cg;
        [SerializeField]
        public Image image;
        [SerializeField]
        public Text text;

        public void SetVisible(bool isVisible)
        {
            cg.alpha = isVisible ? 1.0f : 0.0f;
        }

        public void SetIconVisible(bool isVisible)
        {
            if (image == null)
            {
                return;
            }

            var color = image.color;
            color.a = isVisible ? 1.0f : 0.0f;
            image.color = color;
        }
    }
}
