/*
 * Shows one docked ship in the harbour screen: its title, its crew quality coloured by tier, the
 * harbour city, and one cargo slot per unit of capacity filled from the ship's cargo. RefreshView
 * rebuilds everything from the ship field and the parent HarbourView, so ship must be set before
 * it is called. Market prices for the cargo come from the harbour's cargo market. Selection events
 * from each slot are re-raised through OnSelected and OnDeselected. Joystick buttons and the sell
 * and set-sail handlers hand the actual work back to HarbourView.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LorroRa.Helpers;

namespace LorroRa {
    public class ShipView : MonoBehaviour {
        /// <summary>
        /// Raised when any cargo slot's UISelectable is selected; the handlers attached at the
        /// moment RefreshView runs are the ones added to each slot.
        /// </summary>
        public Action<GameObject> OnSelected;
        public Action<GameObject> OnDeselected;
        public Transform cargoItemsContainer;
        public ShipCargoSlotView itemSlotViewPrefab;
        public SelectorView shipSelector;
        public Text title;
        public Text crewQuality;
        public Text dockedAt;
        [HideInInspector]
        public List<ShipCargoSlotView> cargoItems;
        private HarbourView harbourView;
        [HideInInspector]
        public Ship ship;
        [HideInInspector]
        public Item item;

        private void Awake() {
            // The view must sit under a HarbourView; every later method reads city, market and
            // ship actions from it.
            harbourView = GetComponentInParent<HarbourView>();
        }

        private void Update() {
            // The guards run in order: an open stacked dialogue, a hidden harbour or an empty
            // harbour each stop joystick input for this frame.
            if(InventoryController.Instance.UIController.IsStackedDialogueVisible()) {
                return;
            }

            if(!harbourView.isVisible) {
                return;
            }

            if(harbourView.IsEmpty()) {
                return;
            }

            // The returns allow at most one action per frame, and X is checked before Y.
            if(InputManager.GetButtonDown("JoystickX")) {
                OnSellShipClick();
                return;
            }

            if(InputManager.GetButtonDown("JoystickY")) {
                OnSetSailButtonClick();
                return;
            }
        }

        public void RefreshView() {
            // While the ship selector is shown, it takes the title's place, so the title text is
            // only set when the selector is hidden.
            if(shipSelector.gameObject.activeSelf) {
                title.gameObject.SetActive(false);
            }
            else {
                title.gameObject.SetActive(true);
                title.text = ship.type.ToString() + " - Informations";
            }
            crewQuality.text = ship.crew.ToString();
            // Crew tiers borrow the item rarity frame colours; any value other than Average, Good
            // or Excellent falls back to the common colour.
            switch(ship.crew) {
                case CrewQuality.Average:
                    crewQuality.color = FrameHelper.Instance.Colors[FrameType.Atypique];
                    break;
                case CrewQuality.Good:
                    crewQuality.color = FrameHelper.Instance.Colors[FrameType.Rare];
                    break;
                case CrewQuality.Excellent:
                    crewQuality.color = FrameHelper.Instance.Colors[FrameType.Epic];
                    break;
                default:
                    crewQuality.color = FrameHelper.Instance.Colors[FrameType.Commun];
                    break;
            }
            dockedAt.text = harbourView.HarbourCity;
            // The old slots are destroyed and unsubscribed before a new list is built, so each
            // refresh starts with exactly ship.capacity fresh slots.
            TransformHelper.RemoveChildren(cargoItemsContainer);
            UnsubscribeToCargoItemSlots();
            cargoItems = new List<ShipCargoSlotView>();

            for(int i = 0; i < ship.capacity; i++) {
                ShipCargoSlotView itemSlotView = Instantiate(itemSlotViewPrefab, cargoItemsContainer);
                // The component is looked up in the instance's children, so the prefab may hold it
                // on a child object.
                cargoItems.Add(itemSlotView.GetComponentInChildren<ShipCargoSlotView>());
            }

            EmptyAllSlots();
            // Slots are cleared and subscribed before cargo is placed.
            SubscribeToCargoItems();

            // Each cargo entry fills the slot with the same index with a stack of 1. The cargo
            // count must not exceed capacity; for example, capacity 2 with 3 cargo entries would
            // index past the list and throw.
            for(int i = 0; i < ship.cargo.Count; i++) {
                cargoItems[i].PlaceItemIntoSlot(harbourView.cargoView.itemDatabase.FindItemByID(ship.cargo[i].itemID), 1);
            }

            RefreshCurrentMarketPrices();
        }

        private void SubscribeToCargoItems() {
            foreach(var cargo in cargoItems) {
                cargo.GetComponentInChildren<UISelectable>().OnSelected += OnSelected;
                cargo.GetComponentInChildren<UISelectable>().OnDeselected += OnDeselected;
            }
        }

        private void UnsubscribeToCargoItemSlots() {
            foreach(var cargo in cargoItems) {
                cargo.GetComponentInChildren<UISelectable>().OnSelected -= OnSelected;
                cargo.GetComponentInChildren<UISelectable>().OnDeselected -= OnDeselected;
            }
        }

        /// <summary>
        /// Syncs each filled slot with the harbour market by item id. A listed item takes the
        /// market sell value. An unlisted item has both sell and buy values set to 0. Empty slots
        /// are skipped.
        /// </summary>
        public void RefreshCurrentMarketPrices() {
            foreach(ShipCargoSlotView itemSlot in cargoItems) {
                Item i = harbourView.cargoView.FindItemByReference(itemSlot.Item);
                if(itemSlot.Item != null) {
                    if(i != null) {
                        itemSlot.Item.sellValue = i.sellValue;
                    }
                    else {
                        itemSlot.Item.sellValue = 0;
                        itemSlot.Item.buyValue = 0;
                    }
                }
            }  
        }

        /// <summary>
        /// Full means no slot reports empty. A ship with capacity 0 has no slots, so it counts as
        /// full.
        /// </summary>
        public bool IsCargoFull() {
            bool result = true;
            foreach(ShipCargoSlotView itemSlot in cargoItems) {
                if(itemSlot.SlotIsEmpty()) {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the lowest-index empty slot, or null when every slot is taken.
        /// </summary>
        public ItemSlotView GetFirstFreeSlot() {
            foreach(ItemSlotView itemSlot in cargoItems) {
                if(itemSlot.SlotIsEmpty()) {
                    return itemSlot;
                }
            }
            return null;
        }

        public void SetItemIntoSlot(Item item, ItemSlotView slot) {
            slot.PlaceItemIntoSlot(item, 1);
        }

        /// <summary>
        /// The item's id is converted into the crew enum, and the whole view is rebuilt so the crew
        /// colour and text update.
        /// </summary>
        public void SetCrewQuality(Item item) {
            ship.crew = Ship.ConvertToCrewQualityEnum(item.id);
            RefreshView();
        }

        public void OnSellShipClick() {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            // Nothing happens until the player confirms. Confirming sells the item field, not the
            // ship field, through the ship market; it then removes the ship and reselects the
            // default entry. Cancelling passes a null action.
            ModalController.Instance.Choice("Confirmez-vous la vente de votre navire ?", () => { 
                harbourView.shipMarketView.SellItem(item, 1);
                harbourView.RemoveShip(ship);
                harbourView.SelectDefault();
            }, null);
        }

        public void OnSetSailButtonClick() {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            harbourView.SetSail(ship);
        }

        /// <summary>
        /// Clears only a slot that belongs to this ship; a null slot or a slot from elsewhere is
        /// ignored.
        /// </summary>
        public void RemoveItem(ItemSlotView slot) {
            if(slot != null) {
                for(int i = 0; i < cargoItems.Count; i++) {
                    if(slot == cargoItems[i]) {
                        cargoItems[i].RemoveItemFromSlot();
                    }
                }
            }
        }

        private void EmptyAllSlots() {
            for(int i = 0; i < cargoItems.Count; i++) {
                cargoItems[i].RemoveItemFromSlot();
            }
        }
    }
}
