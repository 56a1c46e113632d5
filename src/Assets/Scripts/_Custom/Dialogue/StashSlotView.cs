/*
 * A stash slot that ignores right-clicks. While the slot is selected, pressing JoystickA raises
 * OnItemControlClick, unless the joystick is inactive, a modal is visible or the slot is empty.
 */
using UnityEngine;

namespace LorroRa
{
    public class StashSlotView : ItemSlotView
    {

        protected override void OnSlotRightClick() { }

        protected void OnSlotClickJoystick()
        {
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) return;
            if (ModalController.Instance.IsVisible()) return;
            if (SlotIsEmpty()) return;
            OnItemControlClick?.Invoke(this);
        }

        protected override void Update()
        {
            base.Update();

            if (!isSelected) return;

            if (InputManager.GetButtonDown("JoystickA"))
            {
                OnSlotClickJoystick();
            }
        }
    }

}
