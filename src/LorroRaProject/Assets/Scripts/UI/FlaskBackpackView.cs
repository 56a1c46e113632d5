/*
 * Backpack side of the flask screen. Context-menu transfer moves a whole stack from a backpack
 * slot into the flask inventory, which is reached through the FlaskView on the same GameObject.
 * Context-menu drop discards a slot after the player confirms. These handlers are wired only while
 * the view is enabled. Items that are ItemContainer are refused by CanAddItem and shown disabled
 * by RefreshValidItemsForTransfer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class FlaskBackpackView : StashBackpackView
    {
        private FlaskView flaskView;

        protected override void Awake()
        {
            base.Awake();
            flaskView = GetComponent<FlaskView>();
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
        /// Nothing moves while an item is being dragged, when the slot is empty, or when the flask
        /// cannot take the whole stack, so a partial transfer never happens. Otherwise the full
        /// amount is added to the flask before the slot is removed here.
        /// </summary>
        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            if (InventoryController.Instance.draggedItem.IsDragged)
                return;
            
            if (item.SlotIsEmpty())
                return;

            if (!flaskView.GetFlaskInventory().CanAddItem(item.Item, item.GetAmount()))
                return;

            flaskView.GetFlaskInventory().AddItem(item.Item, item.GetAmount());
            MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);
            RemoveItem(item);
        }

        public void DropItem(ItemSlotView itemSlot)
        {
            // Only slots owned by this backpack are handled; any other slot is ignored.
            foreach (InventorySlotView slotView in InventorySlots)
            {
                if (slotView == itemSlot)
                {
                    // ItemDropped fires before the confirmation, whatever the player then chooses.
                    ItemDropped?.Invoke();
                    
                    // The item is removed only on confirmation; declining passes no action, so the
                    // slot stays.
                    ModalController.Instance.Choice("Cette action supprimera l'objet de votre inventaire. Êtes-vous sûr de vouloir le jeter?", () => RemoveItem(itemSlot), null);
                    return;
                }
            }
        }

        public override bool CanAddItem(Item item, int amount = 1)
        {
            if (item is ItemContainer)
            {
                return false;
            }

            return base.CanAddItem(item, amount);
        }

        public void RefreshValidItemsForTransfer()
        {
            foreach (InventorySlotView slotView in InventorySlots)
            {
                // Empty slots keep their current disabled state; only occupied slots are toggled.
                if (slotView.Item != null)
                {
                    if (slotView.Item is ItemContainer)
                    {
                        slotView.SetDisabled(true);
                    }
                    else
                    {
                        slotView.SetDisabled(false);
                    }
                }
            }
        }
    }
}
