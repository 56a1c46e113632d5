using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// The traveller's bag backpack handles player inventory in traveller's bag and related interactions.
    /// </summary>
    public class TravellersBagBackpackView : StashBackpackView
    {
        TravellersBagView travellersBagView;

        protected override void Awake()
        {
            base.Awake();
            travellersBagView = GetComponent<TravellersBagView>();
        }

        protected override void OnEnable()
        {
            contextMenu.OnDropItem += DropItem;
            contextMenu.OnTransferItem += TransferItemWithoutDrag;

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            contextMenu.OnDropItem -= DropItem;
            contextMenu.OnTransferItem -= TransferItemWithoutDrag;

            base.OnDisable();
        }

        /// <summary>
        /// Transfers an item to the traveller's bag inventory.
        /// </summary>
        /// <param name="item">Slot holding the item to transfer.</param>
        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            // Prevent failed transfers
            if (InventoryController.Instance.draggedItem.IsDragged == true)
                return;

            if (item.SlotIsEmpty())
                return;

            if (!travellersBagView.GetTravellersBagInventory().CanAddItem(item.Item, item.GetAmount()))
                return;

            
            travellersBagView.GetTravellersBagInventory().AddItem(item.Item, item.GetAmount());

            // Play inventory sound
            MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);

            RemoveItem(item);
        }

        /// <summary>
        /// Remove the specified item from the player inventory.
        /// </summary>
        /// <param name="itemSlot">Inventory slot to check.</param>
        public void DropItem(ItemSlotView itemSlot)
        {
            foreach (InventorySlotView slot in InventorySlots)
            {
                if (slot == itemSlot)
                {
                    ItemDropped?.Invoke();

                    ModalController.Instance.Choice("Cette action supprimera l'objet de votre inventaire. Êtes-vous sûr de vouloir le jeter?", () =>
                    {
                        // Drop item and atore change in the controller
                        RemoveItem(itemSlot);
                    }, null);
                    break;
                }
            }
        }

        /// <summary>
        /// This checks whether an item can be added to the traveller's bag.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <param name="amount">Add amount.</param>
        /// <returns>True, if the item can be added. Otherwise, false.</returns>
        public override bool CanAddItem(Item item, int amount = 1)
        {
            // Cannot put a bag into another bag
            if (item is ItemContainer)
                return false;

            return base.CanAddItem(item, amount);
        }

        /// <summary>
        /// Visually indicates where an item can be placed
        /// </summary>
        public void RefreshValidItemsForTransfer()
        {
            // disable slots holding a container, enable the other filled slots
            foreach (InventorySlotView slot in InventorySlots)
            {
                if (slot.Item != null)
                {
                    if (slot.Item is ItemContainer)
                    {
                        slot.SetDisabled(true);
                    }
                    else
                    {
                        slot.SetDisabled(false);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Handles traveller's bag UI inventory.
    /// </summary>
    public class TravellersBagInventoryView : StashInventoryView
    {
        /// <summary>
        /// Load traveller's bag inventory.
        /// </summary>
        /// <param name="gameSave">Game save file used to read inventory from.</param>
        public override void Load(GameSave gameSave)
        {
            UnsetInventory();
            SetInventory(gameSave.travellersBagInventory);
        }

        /// <summary>
        /// This checks whether an item can be added to the traveller's bag.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <param name="amount">Add amount.</param>
        /// <returns>True, if the item can be added. Otherwise, false.</returns>
        public override bool CanAddItem(Item item, int amount = 1)
        {
            // Cannot put a bag into another bag
            if (item is ItemContainer)
                return false;

            return base.CanAddItem(item, amount);
        }
    }
}
