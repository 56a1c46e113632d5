/*
 * Base class for a shop screen that lists a merchant's items by type in a fixed set of child
 * ShopSlotViews. It buys and sells against the character's money in the chosen currency. A
 * ShopModel loaded from a CSV path supplies the item list and its prices. Buying goes through
 * Validate, then either a confirmation modal, a stack dialog or an instant Ctrl-click purchase.
 * Subclasses decide where bought items go by implementing PlaceItemIntoInventorySlot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa {
    public abstract class ShopView : MonoBehaviour {
        public Action<string> OnItemPurchased;
        public Action<string> OnItemSold;
        [HideInInspector]
        public ShopSlotView[] shopSlots;
        [HideInInspector]
        public GamebookManager gm;
        public Text moneyText;
        public Image moneyIcon;
        public Text moneyLabel;
        public CurrencyList currencyList;
        public ItemList itemDatabase;
        [HideInInspector]
        public List<Item> itemsToSell;
        protected ItemDraggedView draggedItemView;
        public ShopModel shopModel;
        CurrencyType currencyType;

        /// <summary>
        /// Called by BuyItem before any money is taken, with the bought amount as the stack size.
        /// </summary>
        public abstract void PlaceItemIntoInventorySlot(Item item, int stackAmount = 1);

        public void SetCurrencyType(CurrencyType currencyType) {
            this.currencyType = currencyType;
        }

        public CurrencyType GetCurrencyType() {
            return currencyType;
        }

        protected virtual void Awake() {
            shopModel = new ShopModel(itemDatabase, "CSVs/market_isle_of_druids_city_of_trees");
            // Slots are collected once here; Awake runs before OnEnable, so the subscription loops
            // already have the array.
            shopSlots = GetComponentsInChildren<ShopSlotView>();
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        void OnEnable() {
			// Each Ctrl-click subscription here is paired with a removal in OnDisable, so the
			// handler is attached only once however often the shop is toggled.
			for(int i = 0; i < shopSlots.Length; i++) {
                shopSlots[i].OnItemControlClick += TransferItemWithoutClick;
			}
		}

        void OnDisable() {
            for(int i = 0; i < shopSlots.Length; i++) {
                shopSlots[i].OnItemControlClick -= TransferItemWithoutClick;
            }
        }

        void TransferItemWithoutClick(ItemSlotView item) {
            InstantBuy(item.Item);
        }

        /// <summary>
        /// Slots are first cleared, which hides them, and then filled in list order. Items past the
        /// number of slots are kept in itemsToSell but not shown; for example, 12 items with 10
        /// slots leaves the last 2 hidden.
        /// </summary>
        public virtual void RefreshView(ItemType type) {
            EmptyAllSlots();
            itemsToSell = shopModel.GetMerchantListByType(type);
            
            for(int i = 0; i < itemsToSell.Count; i++) {
                if(i < shopSlots.Length) {
                    shopSlots[i].Init(itemsToSell[i]);
                }
            }
            
            UpdateSlotsPriceAffordabilityColors();
        }

        //finds the item in the traders list corresponding to the parameter item based on its ID
        //necessary to get the up to date and prices from the current trader
        public virtual Item FindItemByReference(Item item) {
            if(item == null) {
                return null;
            }
            foreach(Item i in itemsToSell) {
                if(i.id == item.id) {
                    return i;
                }
            }
            return null;
        }

        protected void EmptyAllSlots() {
            for(int i = 0; i < shopSlots.Length; i++) {
                shopSlots[i].RemoveItemFromSlot();
            }
        }

        public void OnItemDrop() {
            draggedItemView = InventoryController.Instance.draggedItem;
            if(draggedItemView.IsDragged) {
                // Only items the model buys are accepted; any other drop keeps the drag going.
                if(shopModel.IsItemForSale(draggedItemView.item)) {
                    SellItem(draggedItemView.item, draggedItemView.amount);
                    draggedItemView.StopDrag();
                    MonoSingleton<SoundManager>.Instance.PlaySingle("Coins");
                }

                return;
            }
        }

        public void UpdateMoney(int value) {
            // A positive value adds money and a negative one subtracts it; the label is refreshed
            // afterwards.
            gm.AlterMoney(value, currencyType);
            UpdateMoneyText();
        }

        public void UpdateMoneyText() {
            CurrencyData currencyData = currencyList.FindCurrencyByType(currencyType);
            moneyText.color = currencyData.color;
            moneyIcon.overrideSprite = currencyData.icon;
            moneyLabel.text = "Vos " + currencyData.name + ":";
            moneyText.text = TextHelper.EchoMoney(gm.character.GetMoney(currencyType));
        }

        public virtual void SellItem(Item item, int amount = 1) {
            // The model's "sell" price is used first; a value of 0 or less falls back to the
            // combat price. The total is that price times amount, e.g. 15 × 3 = 45. If neither
            // price is positive, nothing is credited and only an error is logged.
            int itemSellValue = shopModel.GetValueByItemAndString(item.id, "sell");
            if(itemSellValue <= 0) {
                itemSellValue = shopModel.GetCombatFallbackSellValue(item);
            }

            if(itemSellValue > 0) {
                UpdateMoney(itemSellValue * amount);
                UpdateSlotsPriceAffordabilityColors();
                OnItemSold?.Invoke(item.id);
            }
            else {
                Debug.LogError("Error! Item we are trying to sell has no valid price.");
                return;
            }
        }

        public void BuyItem(Item item, int amount = 1) {
            // The item goes to the inventory first, then buyValue × amount is taken. This uses the
            // item's own buyValue, not the model's price.
            PlaceItemIntoInventorySlot(item, amount);
            UpdateMoney((item.buyValue * amount) * -1);
            UpdateSlotsPriceAffordabilityColors();
            OnItemPurchased?.Invoke(item.id);
        }

        public void LoadDatabase(string knotID, ShopType type) {
            // The path is "CSVs/", then the lower-cased shop type name, an underscore and knotID,
            // plus "_demo" in demo builds. For example, a type named Forge with knot "k1" gives
            // CSVs/forge_k1.
            string path = "CSVs/" + type.ToString().ToLower() + "_" + knotID;
            if(MonoSingleton<GamebookManager>.Instance.IsDemo()) {
                path += "_demo";
            }
            shopModel = new ShopModel(itemDatabase, path);
        }

        public void UpdateSlotsPriceAffordabilityColors() {
            // Only slots that show an item are refreshed, so the loop is bounded by both the list
            // length and the slot count.
            for(int i = 0; i < itemsToSell.Count; i++) {
                if(shopSlots.Length > i) {
                    shopSlots[i].RefreshPriceAffordability();
                }
            }
        }

        /// <summary>
        /// Each check throws InvalidPurchaseException instead of returning a result. Stock is
        /// checked before price, so an unstocked item reports the stock message.
        /// </summary>
        public virtual void Validate(Item item) {
            IsItemOutOfStock(item);
            IsItemPriceOutOfRange(item);
        }

        public void IsItemOutOfStock(Item item) {
            if(item.buyValue == 0) {
                throw new InvalidPurchaseException("Il n\'y a aucun commerçant sur ce marché disposé à vous vendre cet article.");
            }
        }

        public void IsItemPriceOutOfRange(Item item) {
            // Unlike the slot colouring, this check uses the shop's selected currency.
            if(gm.character.GetMoney(currencyType) < item.buyValue) {
                throw new InvalidPurchaseException("Vous ne pouvez pas acheter cet article.");
            }
        }

        public virtual void ConfirmBuyItem(Item item) {
            try {
                Validate(item);
                // Stackable items (maximumStacks above 1) are handed to the story controller's
                // stack purchase flow. Single items get a yes/no modal, and only the yes action
                // buys.
                if(item.maximumStacks > 1) {
                    StoryController.Instance.OnAttemptBuyStacksOfItem(item);
                }
                else {
                    string message = "Acheter " + item.name + " ?";
                    message += "\nCoût : <size=30> " + TextHelper.EchoMoney(shopModel.GetValueByItemAndString(item.id, "buy")) + " </size> pièces";
                    
                    ModalController.Instance.Choice(message, () => {
                        BuyItem(item);
                        MonoSingleton<SoundManager>.Instance.PlaySingle(item.inventorySound);
                    },
                        null);          
                }
            }
            catch(InvalidPurchaseException e) {
                // A failed validation is shown as a modal with the exception text and an empty
                // confirm action.
                ModalController.Instance.Choice(e.Message, () => {}); 
            
            }
        }

        /// <summary>
        /// Ctrl-click purchase: the same validation, then one unit is bought with no confirmation.
        /// </summary>
        void InstantBuy(Item item) {
            try {
                Validate(item);
                BuyItem(item);
                MonoSingleton<SoundManager>.Instance.PlaySingle(item.inventorySound);
                
            }
            catch(InvalidPurchaseException e) {
                ModalController.Instance.Choice(e.Message, () => { });

            }
        }

        public void DropItem(Item item) {
            
        }
    }
}
