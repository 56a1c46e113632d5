/*
 * Sends button and axis queries to NintendoInputManager when SettingsManager reports a Nintendo
 * Switch, and otherwise to Unity's Input class, so callers use one static API on every platform.
 * The platform is checked again on each call.
 */
using UnityEngine;

namespace LorroRa
{
	public class InputManager
	{
        public static bool GetButtonDown(string buttonName)
        {
            if (MonoSingleton<SettingsManager>.Instance.IsNintendoSwitch())
            {
                return MonoSingleton<NintendoInputManager>.Instance.GetButtonDown(buttonName);
            }
            else
            {
                return Input.GetButtonDown(buttonName);
            }
        }

        public static bool GetButtonUp(string buttonName)
        {
            if (MonoSingleton<SettingsManager>.Instance.IsNintendoSwitch())
            {
                return MonoSingleton<NintendoInputManager>.Instance.GetButtonUp(buttonName);
            }
            else
            {
                return Input.GetButtonUp(buttonName);
            }
        }

        /// <summary>
        /// On the Unity path this returns the named axis's value in the range -1 to 1.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (MonoSingleton<SettingsManager>.Instance.IsNintendoSwitch())
            {
                return MonoSingleton<NintendoInputManager>.Instance.GetAxis(axisName);
            }
            else
            {
                return Input.GetAxis(axisName);
            }
        }
    }
}
