/*
 * Asset pairing a button type with one sprite and one text per controller family. Its getters pick
 * the pair that matches the connected controller type.
 */
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class used to store configuration data for joystick buttons.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "New Joystick Button Config", menuName = "LorroRa/Joystick/Button")]
    public class JoystickButtonConfig : ScriptableObject
    {
        /// <summary>
        /// Key that JoystickButtonConfigList matches on; if several configs in a list share a type,
        /// only the first is found.
        /// </summary>
        public JoystickButtonType type;
        [Header("Xbox")]
        public string xboxText;
        public Sprite xbox;
        [Header("Playstation")]
        public Sprite playstation;
        public string playstationText;
        [Header("Nintendo")]
        public Sprite nintendo;
        public string nintendoText;

        public Sprite GetSpriteByType(ControllerTypeConnected controllerType)
        {

            // Both getters share this mapping, so a new controller type needs a case in each to
            // avoid falling into the default.
            switch (controllerType)
            {
                case ControllerTypeConnected.Playstation:
                    {
                        return playstation;
                    }
                case ControllerTypeConnected.Nintendo:
                    {
                        return nintendo;
                    }
                // Any controller type not listed above falls back to the xbox fields;
                // GetTextByType follows the same rule.
                default:
                    {
                        return xbox;
                    }
            }
        }

        public string GetTextByType(ControllerTypeConnected controllerType)
        {

            switch (controllerType)
            {
                case ControllerTypeConnected.Playstation:
                    {
                        return playstationText;
                    }
                case ControllerTypeConnected.Nintendo:
                    {
                        return nintendoText;
                    }
                default:
                    {
                        return xboxText;
                    }
            }
        }
    }
}
