using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// Scrolls a vertical ScrollRect from code: to a place given from the top (0) to the bottom (1), or by a step
    /// with the top and bottom buttons (and the right stick).
    /// </summary>
    public class CustomScrollbar : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;

        private void Awake()
        {
            if (scrollRect == null)
                scrollRect = GetComponentInParent<ScrollRect>();
        }

        // value: 0 at the top, 1 at the bottom (the selected entry's index over the entry count)
        public void UpdateScrollBarValue(float value)
        {
            scrollRect.verticalNormalizedPosition = 1f - Mathf.Clamp01(value);
        }

        public void OnScrollTopBtnClick(float step)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition + step);
        }

        public void OnScrollBotBtnClick(float step)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition - step);
        }
    }
}
