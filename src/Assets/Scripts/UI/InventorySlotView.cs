namespace LorroRa
{
    /// <summary>
    /// A slot of a backpack (the hero's, and its mirrors in the merchant, stash, forge, flask and bag views).
    /// Right click (or joystick A) opens the item's context menu.
    /// </summary>
    public class InventorySlotView : ItemSlotView
    {
        protected override void OnSlotRightClick()
        {
            base.OnSlotRightClick();

            if (SlotIsEmpty())
            {
                return;
            }

            InventoryController.Instance.contextMenu.RefreshView(this);
        }

        protected void OnSlotClickJoystick()
        {
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) { return; }
            if (ModalController.Instance.IsVisible()) { return; }
            if (SlotIsEmpty()) { return; }

            OnSlotRightClick();
        }

        protected override void Update()
        {
            base.Update();

            if (!isSelected) { return; }

            if (InputManager.GetButtonDown("JoystickA"))
            {
                OnSlotClickJoystick();
                return;
            }
        }
    }
}
