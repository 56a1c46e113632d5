/*
 * Turns mouse-wheel events on this ScrollRect object into ScrolledUp or ScrolledDown callbacks,
 * passing the cursor position scaled to the rect's size.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa
{
    [RequireComponent(typeof(ScrollRect))]
    public class WorldmapScrollRectView : MonoBehaviour, IScrollHandler
    {
        /// <summary>
        /// Subscribers receive the scaled cursor; when a delegate is null the event is simply not
        /// raised.
        /// </summary>
        public Action<Vector2> ScrolledUp;
        public Action<Vector2> ScrolledDown;

        public void OnScroll(PointerEventData eventData)
        {
            // Maps the screen point into the rect's local space, origin at its pivot; if it cannot
            // be mapped, the event is dropped.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera,
            out Vector2 localCursor))
                return;

            // Dividing by width and height makes the position size-relative: with a centred pivot,
            // x = 100 on a 400-wide rect gives 0.25.
            localCursor.x = localCursor.x / GetComponent<RectTransform>().rect.width;
            localCursor.y = localCursor.y / GetComponent<RectTransform>().rect.height;

            // A zero vertical delta, such as a purely horizontal scroll, raises neither callback.
            if (eventData.scrollDelta.y > 0)
            {
                // scrolling up...
                ScrolledUp?.Invoke(localCursor);
            }
            else if (eventData.scrollDelta.y < 0)
            {
                // scrolling down..
                ScrolledDown?.Invoke(localCursor);
            }
        }
    }
}
