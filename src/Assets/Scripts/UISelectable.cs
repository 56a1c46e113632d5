/*
 * Forwards selection and deselection of this object, passing the object itself, to the two
 * callbacks only while a joystick is active.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LorroRa;

public class UISelectable : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// A null callback is skipped.
    /// </summary>
    public Action<GameObject> OnSelected;
    public Action<GameObject> OnDeselected;

    public void OnSelect(BaseEventData eventData)
    {
        if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            return;

        OnSelected?.Invoke(gameObject);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            return;

        OnDeselected?.Invoke(gameObject);
    }
}
