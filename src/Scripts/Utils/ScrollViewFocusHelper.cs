using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public static class ScrollViewFocusHelper
    {
        /// <summary>
        /// Scrolls the scroll rect so that the item (somewhere inside its content) sits in the middle of the view,
        /// as far as the content allows.
        /// </summary>
        public static void FocusOnItem(ScrollRect scrollRect, RectTransform item)
        {
            RectTransform content = scrollRect.content;
            // The view size is the ScrollRect's own rect, not its viewport's.
            RectTransform view = scrollRect.GetComponent<RectTransform>();
            if (content == null || view == null || item == null)
                return;

            Vector3 scale = content.localScale;
            Rect contentRect = content.rect;
            Vector2 contentSize = new Vector2(contentRect.width * scale.x, contentRect.height * scale.y);
            Vector2 viewSize = view.rect.size;

            // the item's position measured from the content's bottom-left corner
            Vector3 offset = Vector3.Scale(content.InverseTransformPoint(item.position), scale);
            // Subtracting the rect's min turns a pivot-relative position into a distance from the
            // bottom-left corner.
            Vector2 fromCorner = new Vector2(offset.x - contentRect.xMin * scale.x, offset.y - contentRect.yMin * scale.y);

            Vector2 position = scrollRect.normalizedPosition;
            if (contentSize.x > viewSize.x)
                position.x = Mathf.Clamp01((fromCorner.x - viewSize.x * 0.5f) / (contentSize.x - viewSize.x));
            if (contentSize.y > viewSize.y)
                position.y = Mathf.Clamp01((fromCorner.y - viewSize.y * 0.5f) / (contentSize.y - viewSize.y));

            scrollRect.normalizedPosition = position;
        }
    }
}
