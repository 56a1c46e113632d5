/*
 * Flask stash inventory: loading clears it and fills it from the save's flaskInventory, and
 * ItemContainer items are rejected before the base capacity check.
 */
namespace LorroRa
{
    public class FlaskInventoryView : StashInventoryView
    {
        public override void Load(GameSave gameSave)
        {
            UnsetInventory();
            SetInventory(gameSave.flaskInventory);
        }

        public override bool CanAddItem(Item item, int amount = 1)
        {
            if (item is ItemContainer)
            {
                return false;
            }

            return base.CanAddItem(item, amount);
        }
    }
}
