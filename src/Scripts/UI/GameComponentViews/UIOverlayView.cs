/*
 * An overlay shown and hidden only through CanvasGroup alpha, starting hidden from Start.
 */
using UnityEngine;

namespace LorroRa
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UIOverlayView : MonoBehaviour
    {
        private CanvasGroup canvasGroup;
        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        void Start()
        {
            Hide();
        }

        public void Show(int indexInHierarchy = -1)
        {
            canvasGroup.alpha = 1;
            // -1 keeps the overlay's place. Any other index moves it; for example, Show(0) makes
            // it the first sibling, drawn behind the others.
            if (indexInHierarchy != -1)
            {
                transform.SetSiblingIndex(indexInHierarchy);
            }
        }

        public void Hide()
        {
            canvasGroup.alpha = 0;
        }
    }
}
