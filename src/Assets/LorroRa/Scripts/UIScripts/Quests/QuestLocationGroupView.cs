/*
 * Passes scroll-wheel events from this location group to the nearest ScrollRect above it, so
 * scrolling over the group still moves the whole list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa
{
    public class QuestLocationGroupView : MonoBehaviour, IScrollHandler
    {
        private ScrollRect scrollView;

        void Awake()
        {
            scrollView = GetComponentInParent<ScrollRect>();
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (scrollView != null)
                scrollView.OnScroll(eventData);
        }
    }
}
