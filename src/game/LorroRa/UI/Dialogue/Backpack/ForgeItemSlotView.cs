/*
 * Forge slot that does nothing on right-click. Instead, when the slot is selected and holds an
 * item, a joystick A press raises OnItemControlClick, which ForgeView uses to send the item back
 * to the backpack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorroRa
{
    public class ForgeItemSlotView : ItemSlotView
    {
        protected override void OnSlotRightClick()
        {
            // unimplemented
        }

        protected void OnSlotClickJoystick()
        {
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                return;
            }

            // The press is ignored while a modal is visible.
            if (ModalController.Instance.IsVisible())
            {
                return;
            }

            if (SlotIsEmpty())
            {
                return;
            }

            // Works for touchscreens, and for controllers mapped to right click (no context menu available)
            OnItemControlClick?.Invoke(this);
        }

        protected override void Update()
        {
            base.Update();

            // Only the selected slot reacts, so a single A press reaches one slot.
            if (!isSelected)
            {
                return;
            }

            if (InputManager.GetButtonDown("JoystickA"))
            {
                OnSlotClickJoystick();
                return;
            }
        }
    }
}
