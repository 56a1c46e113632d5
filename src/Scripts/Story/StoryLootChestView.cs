/*
 * Shows a loot chest as slots and moves picked items into the backpack or, for coins, the money
 * total. Init turns item strings into parallel item and count lists. RefreshView, which needs Init
 * first, lays them into slots except those the GamebookManager marks as looted. Each LootItem
 * spends one loot-counter unit and marks its slot looted. At a counter of zero the filled slots
 * are disabled, and with a joystick the scrollbar follows the selected row.
 */
using System.Collections.Generic;
using UnityEngine;
using LorroRa.Helpers;

namespace LorroRa {
    public class StoryLootChestView : StoryTextView {

        public Transform content;
        public LootSlotView[] lootSlots;

        /// <summary>
        /// Index i here and in itemsStacks is the same entry, and it is also the slot index and the
        /// looted-flag index used with the manager.
        /// </summary>
        [HideInInspector] List<Item> items;
        List<int> itemsStacks;
        [SerializeField] ItemList itemsDatabase;

        GamebookManager gm;
        InventoryController InventoryController;

        CustomScrollbar customScrollbar;

        protected override void Awake() {
            base.Awake();

            gm = GamebookManager.Instance;
            InventoryController = InventoryController.Instance;
            customScrollbar = GetComponentInChildren<CustomScrollbar>();
        }

        void OnEnable() {
            foreach (LootSlotView lootSlot in lootSlots) {
                lootSlot.OnLootItemClick += OnLootItemClicked;
            }
        }

        /// <summary>
        /// Also drops the auto-scroll handlers that RefreshView adds; removing one that was never
        /// added does nothing.
        /// </summary>
        void OnDisable() {
            foreach (LootSlotView lootSlot in lootSlots) {
                lootSlot.OnLootItemClick -= OnLootItemClicked;
            }

            OnSelectAutoScrollUnsubscribe();
        }

        void OnSelectAutoScrollSubscribe() {
            for (int i = 0; i < lootSlots.Length; i++) {
                lootSlots[i].GetUISelectable().OnSelected += OnSelectLootSlotAutoScroll;
            }
        }

        void OnSelectAutoScrollUnsubscribe() {
            for (int i = 0; i < lootSlots.Length; i++) {
                lootSlots[i].GetUISelectable().OnSelected -= OnSelectLootSlotAutoScroll;
            }
        }

        void SetSelectableIfNotEmpty() {
            for (int i = 0; i < lootSlots.Length; i++) {
                lootSlots[i].SetSelectable(!lootSlots[i].SlotIsEmpty());
            }
        }

        /// <summary>
        /// Entries not found in itemsDatabase are skipped together with their count, which keeps
        /// both lists the same length.
        /// </summary>
        public void Init(List<string> itemIDs) {
            items = new();
            itemsStacks = new();

            foreach (string itemID in itemIDs) {
                string item_id_raw = TextHelper.GetStringWithoutEndingNumber(itemID);
                Item lootItem = itemsDatabase.FindItemByID(item_id_raw);
                if (lootItem != null) {
                    items.Add(lootItem);
                    int item_count = TextHelper.GetNumberAtEndOfString(itemID);
                    itemsStacks.Add(item_count);
                }
            }
        }

        /// <summary>
        /// A slot is filled only when its index fits lootSlots, it is not looted, and the item is
        /// either not held or not a quest item, so a quest item the player owns stays out. Entries
        /// beyond the slot count are not shown.
        /// </summary>
        public void RefreshView() {
            EmptyAllSlots();
            EnableAllSlots();

            OnSelectAutoScrollSubscribe();

            for (int i = 0; i < items.Count; i++) {
                if (i < lootSlots.Length) {
                    if (gm.IsSlotLooted(i) <= 0) {
                        if (!gm.HasItem(items[i].id) || !gm.IsQuestItem(items[i].id)) {
                            lootSlots[i].PlaceItemIntoSlot(items[i], itemsStacks[i]);
                        }
                    }
                }
            }

            SetSelectableIfNotEmpty();

            if (gm.GetItemLootCounter() == 0) {
                DisableAllSlotsWithItems();
            }
        }

        /// <summary>
        /// Returns 0 when the slot is not in lootSlots.
        /// </summary>
        int GetLootSlotIndex(LootSlotView lootSlot) {
            for (int i = 0; i < lootSlots.Length; i++) {
                if (lootSlots[i].Equals(lootSlot)) {
                    return i;
                }
            }
            return 0;
        }

        void OnLootItemClicked(LootSlotView lootSlot) {
            StoryController.Instance.Hint("hint_inventory_access", 0.6f);
            LootItem(lootSlot);
        }

        public void LootItem(LootSlotView lootSlot) {
            // Check if is money and bypass the check if the bag has enough slots to add item/stack
            bool isCoinage = lootSlot.Item.id.Equals("pièces");
            // A full backpack stops here with a modal before anything changes; coins skip the
            // check because they go to money.
            if (!InventoryController.backpack.CanAddItem(lootSlot.Item, lootSlot.GetAmount()) && !isCoinage) {
                ModalController.Instance.Choice(("Votre inventaire est déjà plein !"), null);
                return;
            }

            int itemCounter = gm.GetItemLootCounter();
            // Only a positive counter decreases: 1 becomes 0 and the check below disables the
            // remaining filled slots, while 3 becomes 2 and leaves them usable.
            if (itemCounter > 0) {
                itemCounter--;
                gm.SetItemLootCounter(itemCounter);
            }

            // Checking for Money
            if (isCoinage) {
                gm.AlterMoney(lootSlot.GetAmount(), CurrencyType.Shards);
            } else {
                InventoryController.Instance.backpack.AddItem(lootSlot.Item, lootSlot.GetAmount());
                InventoryController.Instance.CheckForBladesOfDarkness(); // Handle item in the loot Chest that could give a buff
            }

            // The amount was read above, before the slot is cleared, and the looted flag lets
            // RefreshView leave this slot empty.
            lootSlot.RemoveItemFromSlot();
            gm.SetSlotIsLooted(GetLootSlotIndex(lootSlot), true);

            if (itemCounter == 0) {
                DisableAllSlotsWithItems();
            }
        }

        /// <summary>
        /// True when a filled slot holds an Artefact item, but forced false once the loot counter
        /// is 0.
        /// </summary>
        public bool HasArtefactItem() {
            bool bHasArtefactItem = false;
            for (int i = 0; i < lootSlots.Length; i++) {
                if (!lootSlots[i].SlotIsEmpty()) {
                    if (lootSlots[i].Item.rarity == FrameType.Artefact) {
                        bHasArtefactItem = true;
                        break;
                    }
                }
            }
            if (gm.GetItemLootCounter() == 0 & bHasArtefactItem) {
                bHasArtefactItem = false;
            }
            return bHasArtefactItem;
        }

        void DisableAllSlotsWithItems() {
            for (int i = 0; i < lootSlots.Length; i++) {
                if (!lootSlots[i].SlotIsEmpty()) {
                    lootSlots[i].SetDisabled(true);
                }
            }
        }

        void EnableAllSlots() {
            for (int i = 0; i < lootSlots.Length; i++) {
                lootSlots[i].SetDisabled(false);
            }
        }

        void EmptyAllSlots() {
            for (int i = 0; i < lootSlots.Length; i++) {
                lootSlots[i].RemoveItemFromSlot();
            }
        }

        /// <summary>
        /// The selected slot's row (index divided by 4) is divided by the row count (slot count
        /// divided by 4), then snapped to 0 at or below 0.5 and to 1 at or above 0.75. With 12
        /// slots, slot 5 gives 1/3 and snaps to 0, while slot 9 gives 2/3 and is kept. With fewer
        /// than four slots it returns early.
        /// </summary>
        void OnSelectLootSlotAutoScroll(GameObject gameObject) {
            if (!SettingsManager.Instance.IsJoystickActive()) {
                return;
            }

            if (customScrollbar == null) {
                return;
            }

            int rowCount = lootSlots.Length / 4;
            int itemIndex = GetSelectedItemIndex(gameObject) / 4;

            if(rowCount == 0) {
                return;
            }

            float scrollbarValue = (float)itemIndex / rowCount;

            if(scrollbarValue <= 0.5f) {
                scrollbarValue = 0.0f;
            }

            if (scrollbarValue >= 0.75f) {
                scrollbarValue = 1.0f;
            }

            customScrollbar.UpdateScrollBarValue(scrollbarValue);
        }

        /// <summary>
        /// An object that matches no slot yields 0, the first row.
        /// </summary>
        private int GetSelectedItemIndex(GameObject gameObject) {
            int index = 0;

            for (int i = 0; i < lootSlots.Length; i++) {
                if (lootSlots[i].GetUISelectable().Equals(gameObject.GetComponent<UISelectable>())) {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Moving the UISelectedView to the scene root keeps it from being destroyed along with
        /// this chest's children.
        /// </summary>
        private void OnDestroy() {
            // detach before destroy
            UISelectedView uiView = GetComponentInChildren<UISelectedView>();
            if (uiView != null) {
                uiView.transform.parent = null;
            }
        }
    }
}
