/*
 * Wraps a Toggle as one difficulty choice whose icon follows the toggle state. Each change of
 * value, from code or from the overlay button, refreshes the icon and raises OnDifficultyClick.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class DifficultySelectorView : MonoBehaviour
    {
        public Toggle toggle;
        public Image selectedIcon;

        public System.Action OnDifficultyClick;

        public void ToggleSelectedIcon()
        {
            selectedIcon.gameObject.SetActive(toggle.isOn);
            OnDifficultyClick?.Invoke();
        }

        public bool IsActive()
        {
            return toggle.isOn;
        }

        public void SetActive(bool isActive)
        {
            toggle.isOn = isActive;
        }

        /// <summary>
        /// Flipping isOn fires onValueChanged, which runs ToggleSelectedIcon and raises
        /// OnDifficultyClick.
        /// </summary>
        public void OnOverlayButtonClick()
        {
            bool isOn = toggle.isOn;
            toggle.isOn = !isOn;
        }

        private void OnEnable()
        {
            // Added on every enable and removed in OnDisable, so the listener is never added
            // twice.
            toggle.onValueChanged.AddListener((_) => { ToggleSelectedIcon(); });
        }

        private void OnDisable()
        {
            // Removes every listener added from code, including any that others added to this
            // toggle; listeners set in the inspector stay.
            toggle.onValueChanged.RemoveAllListeners();
        }

        private void Start()
        {
            // Starts unselected; onValueChanged fires here only if the toggle was on, so the icon
            // keeps its scene state otherwise.
            SetActive(false);
        }
    }
}
