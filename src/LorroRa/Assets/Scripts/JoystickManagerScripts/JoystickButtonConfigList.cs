/*
 * Asset listing button configs, searched in order by button type, that also resolves a button's
 * text for the controller type read from the settings manager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class used to store a list of JoystickButtonConfig.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "New Joystick Button List", menuName = "LorroRa/Joystick/Button List")]
    public class JoystickButtonConfigList : ScriptableObject
    {

        public List<JoystickButtonConfig> joystickButtonConfigs;

        public JoystickButtonConfig GetConfigByButtonType(JoystickButtonType buttonType)
        {

            foreach (var joystickButtonConfig in joystickButtonConfigs)
            {
                if (joystickButtonConfig.type.Equals(buttonType))
                {
                    return joystickButtonConfig;
                }
            }

            return null;
        }

        public string GetButtonTextByButtonType(JoystickButtonType buttonType)
        {
            // The config found is used directly, so the list must hold one for buttonType; with
            // none, the null result throws here.
            return GetConfigByButtonType(buttonType).GetTextByType(MonoSingleton<SettingsManager>.Instance.GetControllerType());
        }
    }
}
