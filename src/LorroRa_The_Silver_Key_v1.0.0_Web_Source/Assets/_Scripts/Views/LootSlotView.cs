/*
 * Turns clicks on a loot slot into an OnLootItemClick event. Mouse clicks go through the
 * overridden OnSlotClick, and the JoystickA button on the selected slot goes through Update; both
 * reach the same disabled and empty checks, the click sound and the event.
 */
using UnityEngine;

using System;

namespace LorroRa
{
    public class LootSlotView : ItemSlotView
    {
        public Action<LootSlotView> OnLootItemClick;

        protected override void OnSlotClick()
        {
            if (SlotIsDisabled())
            {
                return;
            }

            if (SlotIsEmpty())
            {
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            OnLootItemClick?.Invoke(this);
        }

        protected void OnSlotClickJoystick()
        {
            // This gamepad path is also blocked while a modal is visible, and it leaves the
            // disabled check to OnSlotClick; OnDeselect(null) runs only after the click has been
            // handled.
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                return;
            }
            if (ModalController.Instance.IsVisible())
            {
                return;
            }

            if (SlotIsEmpty())
            {
                return;
            }
            OnSlotClick();
            OnDeselect(null);
            
        }

        protected override void Update()
        {
            base.Update();

            // Only the selected slot reacts to JoystickA, after the base update has run.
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
