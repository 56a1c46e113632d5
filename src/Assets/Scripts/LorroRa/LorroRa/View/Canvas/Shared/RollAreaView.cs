/*
 * Passes scroll-wheel events over this object on to the nearest ScrollRect on itself or an
 * ancestor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class RollAreaView : MonoBehaviour, IScrollHandler
    {
        public void OnScroll(PointerEventData eventData)
        {
            // Without a ScrollRect, the event is ignored.
            if (GetComponentInParent<ScrollRect>() != null)
            {
                GetComponentInParent<ScrollRect>().OnScroll(eventData);
            }
        }
    }
}
