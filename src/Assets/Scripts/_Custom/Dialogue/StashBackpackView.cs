/*
 * The backpack side of the stash screen. It takes the drop and transfer requests from the context
 * menu and moves items into the stash tab that StashView marks as active.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class StashBackpackView : BaseInventoryView<InventorySlotView>
    {
        StashView stash;
        protected override void Awake()
        {
            base.Awake();

            stash = GetComponent<StashView>();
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
        /// Returns without changing anything while an item is being dragged, when the slot is
        /// empty, or when the active stash cannot take the full amount. Otherwise the stash gets
        /// the item before this slot is cleared.
        /// </summary>
        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            if (InventoryController.Instance.draggedItem.IsDragged) return;
            if (item.SlotIsEmpty()) return;
            if (!stash.GetActiveStash().CanAddItem(item.Item, item.GetAmount())) return;

            stash.GetActiveStash().AddItem(item.Item, item.GetAmount());
            MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);
            RemoveItem(item);
        }

        public System.Action ItemDropped;
        /// <summary>
        /// Only acts on slots that belong to this view. ItemDropped fires before the confirmation
        /// dialog, and the item is removed only if the player confirms; return stops the loop after
        /// the matching slot.
        /// </summary>
        public void DropItem(ItemSlotView itemSlot)
        {
            foreach (InventorySlotView islot in InventorySlots)
            {
                if (islot == itemSlot)
                {
                    ItemDropped?.Invoke();

                    ModalController.Instance.Choice("Cette action supprimera l'objet de votre réserve. Êtes-vous sûr de le supprimer ?  ", () =>
                    {
                        RemoveItem(itemSlot);

                    }, null);
                    return;
                }
            }
        }
    }
}
