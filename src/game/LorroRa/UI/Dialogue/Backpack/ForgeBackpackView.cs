/*
 * Backpack panel shown beside the forge. It moves the player's items into the forge's single slot
 * and takes back whatever that slot held before. It finds the ForgeView on the same GameObject and
 * asks that view's model whether an item may go in. While this view is enabled, the shared context
 * menu's drop and enchant actions come here, and a quick transfer follows the same path as the
 * enchant action.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorroRa

{
    public class ForgeBackpackView : BaseInventoryView<InventorySlotView>
    {
        public System.Action ItemDropped;

        private ForgeView forge;

        protected override void Awake()
        {
            base.Awake();
            // Awake runs before OnEnable. The forge is therefore already resolved when the
            // handlers subscribe and when any transfer asks it for its model.
            forge = GetComponent<ForgeView>();
        }

        protected override void OnEnable()
        {
            // The subscription is removed again in OnDisable, so the shared context menu reaches
            // this backpack only while it is active.
            contextMenu.OnDropItem += DropItem;
            contextMenu.OnEnchantItem += PlaceInEnchantmentSlot;
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            contextMenu.OnDropItem -= DropItem;
            contextMenu.OnEnchantItem -= PlaceInEnchantmentSlot;
            base.OnDisable();
        }

        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            if (item.SlotIsEmpty())
            {
                return;
            }

            // If the forge model rejects an item, the item stays in the backpack and the player
            // gets no message.
            if (!forge.GetForgeModel().CanAddItem(item.Item, item.GetAmount()))
            {
                return;
            }
            PlaceInEnchantmentSlot(item);
        }

        public void DropItem(ItemSlotView itemSlot)
        {
            foreach (InventorySlotView slot in InventorySlots)
            {
                // Only slots that belong to this backpack are handled. A slot from another view
                // that uses the same context menu falls through and nothing happens.
                if (slot == itemSlot)
                {
                    // ItemDropped fires before the modal opens, so it fires even if the player
                    // then declines. Declining removes nothing.
                    ItemDropped?.Invoke();
                    ModalController.Instance.Choice(
                            "Cette action supprimera l'objet de votre inventaire. Êtes-vous sûr de vouloir le jeter?",
                            () =>
                            {
                                RemoveItem(itemSlot);
                            }, null
                        );
                    return;
                }
            }
        }

        public void PlaceInEnchantmentSlot(ItemSlotView item)
        {
            if (!forge.GetForgeModel().CanAddItem(item.Item, item.GetAmount()))
            {
                return;
            }

            Item previousItem;
            // Add item to slot
            forge.AddItem(item.Item, out previousItem, item.GetAmount());
            MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);

            // Remove from backpack
            RemoveItem(item);

            // Reinsert previously inserted item into backpack
            if (previousItem != null)
            {
                AddItem(previousItem, 1);
            }
        }

        public void RefreshValidItemsForEnchantment()
        {
            foreach (InventorySlotView slot in InventorySlots)
            {
                if (slot.Item != null)
                {
                    // Each slot is tested with an amount of one. Rejected items are greyed out,
                    // and empty slots keep whatever disabled state they already had.
                    if (forge.GetForgeModel().CanAddItem(slot.Item, 1))
                    {
                        slot.SetDisabled(false);
                    }
                    else
                    {
                        slot.SetDisabled(true);
                    }
                }
            }
        }
    }
}
