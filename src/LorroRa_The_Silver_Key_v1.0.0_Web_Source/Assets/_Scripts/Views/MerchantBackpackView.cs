/*
 * Shows the player's backpack beside a merchant and turns drop, sell and quick-transfer actions
 * into sales to the MerchantView on the same GameObject. Context-menu handlers are added in
 * OnEnable and removed in OnDisable, so they fire only while the panel is active.
 * RefreshCurrentMarketPrices sets each slot's sell price from the merchant's list, or else from a
 * combat-based fallback, and disables slots that have neither.
 */
using UnityEngine;

using System;

namespace LorroRa
{
    public class MerchantBackpackView : BaseInventoryView<InventorySlotView>
    {
        public Action ItemDropped;

        private MerchantView merchant;

        protected override void Awake()
        {
            base.Awake();
            merchant = GetComponent<MerchantView>();
        }

        protected override void OnEnable()
        {
            contextMenu.OnDropItem += DropItem;
            contextMenu.OnSellItem += SellItem;
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            contextMenu.OnDropItem -= DropItem;
            contextMenu.OnSellItem -= SellItem;
            base.OnDisable();
        }

        /// <summary>
        /// Quick sell: ignored during a drag or on an empty slot. It sells the whole stack only if
        /// the merchant lists the item or it already has a positive sell value, then plays the coin
        /// sound and clears the slot.
        /// </summary>
        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            if (InventoryController.Instance.draggedItem.IsDragged)
            {
                return;
            }
            if (item.SlotIsEmpty())
            {
                return;
            }

            if (merchant.FindItemByReference(item.Item) == null && item.Item.sellValue <= 0)
            {
                return;
            }

            merchant.SellItem(item.Item, item.GetAmount());

            MonoSingleton<SoundManager>.Instance.PlaySingle("Coins");

            RemoveItem(item);
        }


        /// <summary>
        /// Acts only on a slot that belongs to this backpack. ItemDropped fires before the
        /// confirmation, so listeners hear of it even if the player cancels; the item is removed
        /// only on confirm.
        /// </summary>
        public void DropItem(ItemSlotView itemSlot)
        {
            foreach (InventorySlotView slot in InventorySlots)
            {
                if (slot == itemSlot)
                {
                    ItemDropped?.Invoke();
                    ModalController.Instance.Choice("Cette action supprimera l'objet de votre inventaire. Êtes-vous sûr de vouloir le jeter?", () =>
                    {
                        RemoveItem(itemSlot);
                    }, null);
                    return;
                }
            }
        }

        public void SellItem(ItemSlotView item)
        {
            if (merchant.FindItemByReference(item.Item) == null && item.Item.sellValue <= 0)
            {
                return;
            }

            merchant.SellItem(item.Item, item.GetAmount());

            MonoSingleton<SoundManager>.Instance.PlaySingle("Coins");

            RemoveItem(item);
        }

        public void RefreshCurrentMarketPrices()
        {
            // Rebuilds the merchant's sell list first so the lookups below use current prices.
            merchant.CacheFullItemSellList();

            foreach (InventorySlotView slot in InventorySlots)
            {
                if (slot.Item == null)
                {
                    continue;
                }

                Item sellItem = merchant.FindItemByReference(slot.Item); // find actual sell item and load price
                if (sellItem != null)
                {
                    slot.Item.sellValue = sellItem.sellValue;
                    slot.Item.currency = merchant.GetCurrencyType();
                    slot.SetDisabled(false);
                    continue;
                }


                // in this case, item was not sold, there is no market price for it => use fallback logic from combat value
                int fallback = 0;
                
                // Items the merchant doesn't list get the combat fallback value. A value of zero
                // or less disables the slot and zeroes its prices, which the sell checks then
                // reject.
                fallback = merchant.shopModel.GetCombatFallbackSellValue(slot.Item);
                if(fallback > 0)
                {
                    slot.Item.sellValue = fallback;
                    slot.Item.currency = merchant.GetCurrencyType();
                    slot.SetDisabled(false);
                }else
                {
                    slot.SetDisabled(true);
                    slot.Item.sellValue = 0;
                    slot.Item.buyValue = 0;
                    slot.Item.currency = CurrencyType.Shards; // default, blocked anyway
                }


            }
        }
    }
}
