/*
 * Adapts the shop to harbour cargo. Validation adds ship checks that throw
 * InvalidPurchaseException, buying hands the item to StoryController.AddCargo, and selling credits
 * the shop's sell value and removes the item from the ship. Update shows the drop area only while
 * an item is dragged, the harbour is visible and this view is fully opaque.
 */
using UnityEngine;

namespace LorroRa {
    public class CargoView : ShopView {
        public Transform dropArea;
        private CanvasGroup canvasGroup;
        protected override void Awake () {
            base.Awake();
            canvasGroup = GetComponent<CanvasGroup>();
        }
        public void IsCargoFull () {
            if (StoryController.Instance.harbourView.shipView.IsCargoFull()) {
                throw new InvalidPurchaseException("Votre navire n'a pas une capacité suffisante.");
            }
        }
        public void IsShipMissingFromDock () {
            if (!StoryController.Instance.harbourView.IsShipDocked()) {
                throw new InvalidPurchaseException("Vous devez d'abord avoir un navire amarré au port !");
            }
        }
        public override void Validate (Item item) {
            // Base checks run first, then docking, then capacity, so the docking message wins when
            // both ship checks fail.
            base.Validate(item);
            IsShipMissingFromDock();
            IsCargoFull();
        }
        public override void PlaceItemIntoInventorySlot(Item item, int stackAmount = 1) {
            // stackAmount is ignored: each call adds the item to cargo once.
            StoryController.Instance.AddCargo(item);
        }
        public override void SellItem (Item item, int amount = 1) {
            if (FindItemByReference (item) != null) {
                // The sell value comes from the shop's own entry found by reference, not from the
                // passed item.
                UpdateMoney(FindItemByReference (item).sellValue);
                UpdateSlotsPriceAffordabilityColors();
                StoryController.Instance.harbourView.RemoveCargoItemFromShip(item);
            }else {
                Debug.LogError ("Error! Item we are trying to sell is missing from the database of this shop!");
            }
        }
        void Update () {
            // SetActive is called only when the state actually changes.
            if (InventoryController.Instance.draggedItem.IsDragged && StoryController.Instance.harbourView.isVisible && canvasGroup.alpha == 1f) {
                if (!dropArea.gameObject.activeSelf) dropArea.gameObject.SetActive(true);
            }else {
                if (dropArea.gameObject.activeSelf) dropArea.gameObject.SetActive(false);
            }
        }
    }
}
