/*
 * A selection frame used only while the joystick is active. Show sizes the frame to the target's
 * rect. It then reparents the frame to the target's great-grandparent, or to the grandparent for a
 * LoadGameTab. It becomes the last sibling at the target's position with alpha 1. Hide sets alpha
 * to 0.
 */
using UnityEngine;

namespace LorroRa
{
    public class UISelectedView : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private RectTransform rectTransform;

        public void Show(GameObject gameObject)
        {
            if (!SettingsManager.Instance.IsJoystickActive())
                return;

            if (gameObject == null)
                return;

            if (rectTransform == null)
                return;

            var rt = gameObject.GetComponent<RectTransform>();

            rectTransform.sizeDelta = new Vector2(rt.rect.width, rt.rect.height);

            // The target must have a RectTransform and at least three ancestors. As last sibling
            // of that ancestor, the frame draws above that container's contents.
            Transform hierarchyParent = gameObject.transform.parent.transform.parent.transform.parent;
            if (gameObject.GetComponent<LoadGameTab>() != null)
                hierarchyParent = gameObject.transform.parent.transform.parent;

            transform.SetParent(hierarchyParent);
            transform.SetAsLastSibling();
            transform.position = rt.transform.position;

            canvasGroup.alpha = 1;
        }

        public void Hide()
        {
            // Fix cuando se abre join en menú principal
            if (canvasGroup == null)
                return;

            canvasGroup.alpha = 0;
        }
    }
}
