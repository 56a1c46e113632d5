/*
 * A slot for the consumable bar that reports left clicks through OnItemLeftClick and ignores right
 * clicks. While the slot is selected and a joystick is active, the JoystickA button counts as a
 * click, unless a modal is visible.
 */
using System;
using UnityEngine;

namespace LorroRa {
    public class ConsumableItemSlotView : ItemSlotView
    {
        public Action<ItemSlotView> OnItemLeftClick;
        protected override void OnSlotClick()
        {
            if(SlotIsEmpty() || SlotIsDisabled())
                return;
            OnItemLeftClick?.Invoke(this);
        }
        protected override void OnSlotRightClick()
        {
        }
        protected void OnSlotClickJoystick()
        {
            if (SettingsManager.Instance.IsJoystickActive() == false)
                return;
            if (ModalController.Instance.IsVisible()) 
                return;
            if (SlotIsEmpty())
                return;

            OnSlotClick();
        }
        protected override void Update()
        {
            base.Update();

            if (isSelected == false)
                return;

            // Each slot checks the button every frame, but only the selected slot acts on the
            // press.
            if (InputManager.GetButtonDown("JoystickA"))
            {
                OnSlotClickJoystick();
                return;
            }
        }
    }
}
