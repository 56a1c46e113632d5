/*
 * UI component that shows a controller-specific sprite on its Image while a joystick is active,
 * and lets callers set the text of a child Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// Class used to access the buttons in the views.
    /// </summary>
    public class JoystickButton : MonoBehaviour
    {
        public JoystickButtonConfig buttonConfig;
        private Text label;
        private Image icon;
        private SettingsManager settings;

        void Awake()
        {
            icon = GetComponent<Image>();
            label = GetComponentInChildren<Text>();
            settings = SettingsManager.Instance;

        }

        void Start()
        {
            // Start relies on the settings cached in Awake. Without an active joystick, the sprite
            // set in the editor stays.
            if (!settings.IsJoystickActive())
                return;

            icon.sprite = buttonConfig.GetSpriteByType(settings.GetControllerType());
            icon.overrideSprite = buttonConfig.GetSpriteByType(settings.GetControllerType());
        }

        public void SetText(string value)
        {
            label.text = value;
        }
    }
}
