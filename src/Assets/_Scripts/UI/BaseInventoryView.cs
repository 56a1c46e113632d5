using UnityEngine;
using System.Collections.Generic;
namespace LorroRa {
    public abstract class BaseInventoryView<T> : MonoBehaviour where T : ItemSlotView {
        /// <summary>
        /// Awake fills this from child components in the order GetComponentsInChildren returns
        /// them. The slot indices that GetInventoryData saves and SetInventory reads are positions
        /// in this array, so reordering the child objects changes which slot a saved index points
        /// to.
        /// </summary>
        [HideInInspector] public T[] InventorySlots ;
        public ItemList itemList ;
        protected ContextMenuView contextMenu;
        /// <summary>
        /// Subclasses decide where a control-clicked slot's item goes. OnEnable subscribes this
        /// handler to every slot's OnItemControlClick, and OnDisable unsubscribes it.
        /// </summary>
        public abstract void TransferItemWithoutDrag (ItemSlotView item) ;
        /// <summary>
        /// Relies on Awake having filled InventorySlots. Unity runs Awake before the first OnEnable
        /// on the same object, so the array already exists here.
        /// </summary>
        protected virtual void OnEnable() {
            for (int i = 0 ; i < InventorySlots.Length; i++ ) {
                InventorySlots[i].OnItemControlClick += TransferItemWithoutDrag;
            }
        }
        /// <summary>
        /// Removes exactly the handlers that OnEnable added, so enabling the view again does not
        /// subscribe the handler twice.
        /// </summary>
        protected virtual void OnDisable() {
            for (int i = 0 ; i < InventorySlots.Length; i++ ) {
                InventorySlots[i].OnItemControlClick -= TransferItemWithoutDrag;
            }
        }
        /// <summary>
        /// The context menu is read from the InventoryController singleton, so that instance must
        /// already exist when this view wakes.
        /// </summary>
        protected virtual void Awake () {
            InventorySlots = GetComponentsInChildren<T>();
            contextMenu = InventoryController.Instance.contextMenu;
        }
        /// <summary>
        /// Puts each saved entry into the slot at its stored index without clearing the slots
        /// first; UpdateInventory calls UnsetInventory before this. Null data or a null slot list
        /// leaves the view as it is.
        /// </summary>
        public void SetInventory(InventoryData inventoryData) {

            if (inventoryData == null) return;
            if (inventoryData.inventorySlots == null) return;

            // Walks the entries from last to first, so if two entries share an index, the one
            // earlier in the list is applied last.
            for (int i = inventoryData.inventorySlots.Count-1 ; i >= 0; i--) {
                var d = inventoryData.inventorySlots[i];
                // Entries whose index lies beyond the slot array are skipped without a warning.
                if (d.index < InventorySlots.Length) {
                    Item item = itemList.FindItemByID (d.itemiD);
                    if (item != null) {
                        // A stored amount of 0 is treated as one item, matching GetInventoryData,
                        // which also writes 1 in place of 0.
                        if (d.amount == 0) {
                            d.amount = 1;
                        }
                        InventorySlots[d.index].PlaceItemIntoSlot (item, d.amount);

                    } else Debug.LogWarning ("Item in INK didn't match an item ID in the database");
                }
            }
        }

        /// <summary>
        /// Empties every occupied slot, including items that RemoveAllItems would keep as not
        /// removable. It does not stop an active drag.
        /// </summary>
        public void UnsetInventory () {
            foreach (T item in InventorySlots) {
                if (item.Item != null) {
                    RemoveItem (item);
                }
            }
        }

        public void UpdateInventory (InventoryData inventoryData) {
            UnsetInventory ();
            SetInventory (inventoryData);
        }
        /// <summary>
        /// Only occupied slots are disabled; empty slots keep whatever state they had.
        /// </summary>
        public void DisableAllSlotsWithItems () {
            for (int i = 0; i < InventorySlots.Length; i++) {
                if (!InventorySlots[i].SlotIsEmpty()) {
                    InventorySlots[i].SetDisabled(true);
                }
            }
        }
        public void EnableAllSlots () {
            for (int i = 0; i < InventorySlots.Length; i++) {
                InventorySlots[i].SetDisabled(false);
            }
        }
        /// <summary>
        /// Returns true when there are no slots at all.
        /// </summary>
        public bool IsEmpty () {
            bool result = true;
            foreach (T item in InventorySlots) {
                if (!item.SlotIsEmpty()) {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Adds up the free room in every empty slot and in every slot already holding the same id,
        /// each counted as maximumStacks minus the slot's amount. For example, with maximumStacks
        /// 5, one slot holding 3 and one empty slot reporting 0, the room is 2 + 5 = 7. An amount
        /// of 7 fits and 8 does not.
        /// </summary>
        public virtual bool CanAddItem (Item item, int amount = 1) {

            int availableSlots = 0;
            foreach (T slot in InventorySlots) {
                if (slot.Item == null || slot.Item.id == item.id) {
                    availableSlots += item.maximumStacks - slot.GetAmount ();
                }
            }
            return (availableSlots >= amount);
        }
        /// <summary>
        /// Tries three ways in order. First, the whole amount goes to the first slot whose
        /// CanAddFullStack accepts it. Next, the first empty slot receives the item. Last, if
        /// CanAddItem reports enough room, the amount is spread over partial stacks.
        /// </summary>
        public virtual bool AddItem (Item item, int stackAmount = 1) {
            for (int i = 0; i < InventorySlots.Length; i++) {
                if (InventorySlots[i].CanAddFullStack (item, stackAmount)) {
                    int newItemQty = InventorySlots[i].GetAmount();
                    InventorySlots[i].SetAmount(newItemQty + stackAmount);
                    return true;
                }
            }
            for (int i = 0; i < InventorySlots.Length; i++) {
                if (InventorySlots[i].Item == null) {
                    InventorySlots[i].PlaceItemIntoSlot (item,stackAmount);
                    return true;
                }
            }
            // no empty slot: top up the stacks of the item (as CanAddItem counts them)
            if (!CanAddItem (item, stackAmount)) return false;
            // Each slot gets the smaller of its free room and the amount still left. With
            // maximumStacks 5, slots at 4 and 3, and stackAmount 3, the first slot gets 1 and the
            // second gets 2.
            for (int i = 0; i < InventorySlots.Length && stackAmount > 0; i++) {
                if (InventorySlots[i].CanAddPartialStack (item)) {
                    int added = Mathf.Min (item.maximumStacks - InventorySlots[i].GetAmount(), stackAmount);
                    InventorySlots[i].SetAmount (InventorySlots[i].GetAmount() + added);
                    stackAmount -= added;
                }
            }
            return true;
        }
        /// <summary>
        /// A linear scan that compares ids with string Equals, which is case-sensitive.
        /// </summary>
        public bool HasItem (string itemID) {
            foreach (T item in InventorySlots) {
                if (item.Item != null && item.Item.id.Equals(itemID)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds the amounts of every slot holding this id, so an item split across several stacks
        /// is counted in full.
        /// </summary>
        public int GetItemQty (string itemID) {
            if (!HasItem(itemID)) return 0;

            int qty = 0;
            foreach (T slot in InventorySlots) {
                if (slot.Item != null && slot.Item.id.Equals(itemID)) {
                    qty += slot.GetAmount();
                }
            }
            return qty;
        }
        /// <summary>
        /// Takes one unit from the first slot holding the id. When that slot held 1 or less, the
        /// slot is cleared instead.
        /// </summary>
        public void ReduceItemQty (string itemID) {
            if (!HasItem(itemID)) return;

            ItemSlotView slot = GetFirstItemSlotWithItemByItemID(itemID);
            if (slot == null) return;
            int qty = slot.GetAmount();
            if (qty > 1) {
                qty--;
                slot.SetAmount(qty);
            }else {
                slot.RemoveItemFromSlot();
            }
        }

        public void RemoveItem (ItemSlotView slot) {
            if (slot != null) {
                slot.RemoveItemFromSlot();
            }
        }

        /// <summary>
        /// Called before each bulk removal below. It ends any drag on the shared dragged-item
        /// object.
        /// </summary>
        public void StopDrag () {
            if (InventoryController.Instance.draggedItem.IsDragged) {
                InventoryController.Instance.draggedItem.StopDrag();
            }
        }
        /// <summary>
        /// Picks random slots until it finds an occupied one; the earlier check on
        /// GetTotalItemsCarried guarantees the loop can finish. It returns true whenever some slot
        /// was occupied, even if the chosen item is not removable and stays.
        /// </summary>
        public virtual bool RemoveItemAtRandom () {
            StopDrag();
            bool success = false;
            if (GetTotalItemsCarried() == 0) return success;

            int randomItemSlot;
            do {
                randomItemSlot = Random.Range(0,InventorySlots.Length);
            } while (InventorySlots[randomItemSlot].SlotIsEmpty());

            // SPECIAL ITEM - YRINDI SPEAR
            if (InventorySlots[randomItemSlot].Item.IsYrindiSpear()) {
                // Runs before the removability check, so the manager is told about the loss even
                // when the item itself remains in its slot.
                MonoSingleton<GamebookManager>.Instance.LoseYrindiSpear();
            }
            if (InventorySlots[randomItemSlot].Item.IsItemRemovable()) {
                RemoveItem (InventorySlots[randomItemSlot]);
            }
            success = true;
            return success;
        }
        /// <summary>
        /// Unlike RemoveAllItems, this ignores IsItemRemovable.
        /// </summary>
        public virtual void RemoveAllItemsForce () {
            StopDrag();
            foreach (T item in InventorySlots) {
                if (item.Item != null) {
                    RemoveItem (item);
                }
            }
        }
        public virtual void RemoveAllItems () {
            StopDrag();
            foreach (T item in InventorySlots) {
                if (item.Item != null && item.Item.IsItemRemovable() ) {
                    RemoveItem (item);
                }
            }
        }
        /// <summary>
        /// Removes every removable item, except keys or spirit items when the parameters ask to
        /// keep them. It returns their ids as a comma-separated string, with any amount above 1
        /// added straight after the id. For example, one "a" and three "b" give "a,b3". When
        /// nothing is stashed, the result is empty.
        /// </summary>
        public virtual string StashAllItems (StashParameters stashParameters) {
            string res = "";
            StopDrag();
            foreach (T item in InventorySlots) {
                if (item.Item != null && item.Item.IsItemRemovable()) {

                    if (stashParameters.ShouldKeepKeys && item.Item.type == ItemType.Key) continue;

                    if (stashParameters.ShouldKeepSpiritItems && item.Item.isSpiritItem) continue;

                    res += item.Item.id;
                    if (item.GetAmount() > 1) {
                        res += item.GetAmount ().ToString();
                    }
                    res += ",";
                    RemoveItem (item);
                }
            }
            // Removes the trailing comma left after the last entry.
            if (!res.Equals("")) {
                res = res.Remove(res.Length-1);
            }
            return res;
        }
        public ItemSlotView GetFirstItemSlotWithItemByItemID (string itemID) {
            foreach (T item in InventorySlots) {
                if (item.Item != null && item.Item.id.Equals(itemID)) {
                    return item;
                }
            }
            return null;
        }
        public bool HasItemOfType (ItemType itemType) {
            foreach (T item in InventorySlots) {
                if (item.Item != null && item.Item.type == itemType) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Records only occupied slots, each with its array index, so SetInventory can put items
        /// back in the same positions. A zero amount is saved as 1.
        /// </summary>
        public InventoryData GetInventoryData () {
            InventoryData data = new InventoryData ();
            data.inventorySlots = new List<InventorySlotData>();

            for (int i = 0; i < InventorySlots.Length; i++) {
                if (InventorySlots[i].Item == null) continue;
                InventorySlotData slotData = new InventorySlotData ();
                slotData.index = i; 
                slotData.itemiD = InventorySlots[i].Item.id; 
                slotData.amount = InventorySlots[i].GetAmount();
                if (slotData.amount == 0) {
                    slotData.amount = 1;
                }
                
                data.inventorySlots.Add (slotData);
            }
            return data;
        }
        /// <summary>
        /// Counts occupied slots, not item units, so a slot holding a stack of 5 counts as 1.
        /// </summary>
        public int GetTotalItemsCarried () {
            int res = 0;
            foreach (T item in InventorySlots) {
                if (!item.SlotIsEmpty()) res++;
            }
            return res;
        }
    }
}
