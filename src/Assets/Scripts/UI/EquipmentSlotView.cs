/*
 * Inventory slot that takes only equipable items of its own equipment type. It can mark itself
 * yellow for the active weapon or red for an error. A right click, or A on a joystick, opens the
 * context menu for a filled slot.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa
{
    public class EquipmentSlotView : ItemSlotView
    {
        public EquipmentType equipmentType;

        /// <summary>
        /// Null items and items that are not ItemEquipable are refused before the type check.
        /// </summary>
        public override bool CanReceiveItem(Item item)
        {
            if (item == null)
            {
                return false;
            }

            // The as cast gives null for any other item class, and that null is refused below.
            ItemEquipable equipableItem = item as ItemEquipable;

            if (equipableItem == null)
            {
                return false;
            }

            // A slot of type None turns down every item while the character has the
            // HasCurseFoulHabbit curse.
            if (equipmentType == EquipmentType.None && MonoSingleton<GamebookManager>.Instance.HasCurseFoulHabbit())
            {
                return false;
            }

            // The types must match exactly, so a None-type item can go only in a None-type slot.
            return equipableItem.equipmentType == equipmentType;
        }

        public void HighlightSlotActiveWeapon()
        {
            itemSlotHighlight.SetHighlight(HighlightColor.Yellow);
            itemSlotHighlight.SetVisible(true);
        }

        public void HighlightSlotError()
        {
            itemSlotHighlight.SetHighlight(HighlightColor.Red);
            itemSlotHighlight.SetVisible(true);
        }

        protected override void OnSlotRightClick()
        {
            base.OnSlotRightClick();

            if (SlotIsEmpty())
            {
                return;
            }

            // Runs after the base handler, and only for filled slots; the context menu is built
            // for this slot.
            InventoryController.Instance.contextMenu.RefreshView(this);
        }

        /// <summary>
        /// Ignores A while no joystick is active, while a modal is visible or when the slot is
        /// empty.
        /// </summary>
        protected void OnSlotClickJoystick()
        {
            if (!SettingsManager.Instance.IsJoystickActive()) { return; }
            if (ModalController.Instance.IsVisible()) { return; }
            if (SlotIsEmpty()) { return; }

            OnSlotRightClick();
        }

        protected override void Update()
        {
            base.Update();

            if (!isSelected) { return; }

            // A counts only while this slot is selected, and it then acts like a right click.
            if (InputManager.GetButtonDown("JoystickA"))
            {
                OnSlotClickJoystick();
                return;
            }
        }
    }
}
