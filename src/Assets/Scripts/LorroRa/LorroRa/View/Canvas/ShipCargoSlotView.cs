/*
 * Makes an item slot that accepts only cargo items and adds joystick access to its right-click
 * action. When the slot is selected and the joystick is active, pressing A runs the same
 * right-click path, but not while a modal is shown or the slot is empty. After each right-click,
 * the inventory context menu is refreshed for this slot.
 */
namespace LorroRa
{
    public class ShipCargoSlotView : ItemSlotView
    {
        public override bool CanReceiveItem(Item item)
        {
            // A null item is rejected outright. Any non-cargo type is also refused.
            if (item == null)
            {
                return false;
            }

            return item.type == ItemType.Cargo;
        }

        protected override void OnSlotRightClick()
        {
            base.OnSlotRightClick();
            // Runs after the base right-click, so the context menu refresh sees whatever state the
            // base handler left.
            InventoryController.Instance.contextMenu.RefreshView(this);
        }

        protected void OnSlotClickJoystick()
        {
            // A press of the A button is ignored unless joystick input is enabled in the settings.
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                return;
            }

            //Do not allow the Player to enter the Inventory menu if there is a tutorial message on the screen.
            if (ModalController.Instance.IsVisible())
            {
                return;
            }

            if (SlotIsEmpty())
                return;

            OnSlotRightClick();
        }

        protected override void Update()
        {
            base.Update();

            // Only the selected slot reacts to A, so a single press does not trigger every cargo
            // slot.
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
