/*
 * Makes a shop whose purchases become ships through StoryController.AddShip instead of going into
 * an inventory slot. The stack amount is ignored.
 */
using UnityEngine;

namespace LorroRa
{
    public class ShipsMarketView : ShopView
    {
        public Transform noShipsForSale;

        public override void PlaceItemIntoInventorySlot(Item item, int stackAmount = 1)
        {
            StoryController.Instance.AddShip(item);
        }
    }
}
