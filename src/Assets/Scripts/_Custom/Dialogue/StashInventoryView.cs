/*
 * One stash tab's inventory. Load clears it, adds the starting items listed in the ink list, and
 * then applies the saved stash data; transfers send items to the StashBackpackView found in a
 * parent. It also offers lookups by item id and by item type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    public class StashInventoryView : BaseInventoryView<StashSlotView>
    {
        StashBackpackView backpack;
        protected override void Awake()
        {
            base.Awake();
            backpack = GetComponentInParent<StashBackpackView>();
        }

        /// <summary>
        /// Builds the starting data twice and applies it only when the ink list has entries; after
        /// applying it, it calls UnSetItemsInLocation with "unset_stash".
        /// </summary>
        protected virtual void LoadStartingItems()
        {
            if (GetInventoryDataForStartingItems().inventorySlots.Count > 0)
            {
                SetInventory(GetInventoryDataForStartingItems());
                MonoSingleton<GamebookManager>.Instance.UnSetItemsInLocation("unset_stash");
            }
        }
        /// <summary>
        /// Adds one unit of the slot's item, whatever amount the slot holds.
        /// </summary>
        public void PlaceItemIntoSlot(ItemSlotView item)
        {
            AddItem(item.Item, 1);
        }

        /// <summary>
        /// Gives up unless the backpack can take the full amount; the backpack receives the item
        /// before this slot is cleared.
        /// </summary>
        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            if (item.SlotIsEmpty()) return;
            if (!backpack.CanAddItem(item.Item, item.GetAmount())) return;

            backpack.AddItem(item.Item, item.GetAmount());
            MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);
            RemoveItem(item);
        }

        /// <summary>
        /// Adds one unit of each id found in itemList, and skips ids that are already in a slot, so
        /// duplicate ids add only once.
        /// </summary>
        void PopulateWithSampleData(string[] itemIDs)
        {
            foreach (var itemID in itemIDs)
            {
                var item = itemList.FindItemByID(itemID);
                if (item != null && GetItemSlotByItem(itemID) == null)
                {
                    AddItem(item, 1);
                }
            }
        }
        void RemoveItem(string itemID)
        {
            if (HasItem(itemID))
            {
                var slot = GetFirstItemSlotWithItemByItemID(itemID);
                if (slot != null)
                {
                    slot.RemoveItemFromSlot();
                }
            }
        }
        /// <summary>
        /// Only "weapon" and "armor" are mapped; any other string, including null, checks
        /// ItemType.All.
        /// </summary>
        public bool HasItemType(string itemTypeID)
        {
            var itemType = ItemType.All;
            if (itemTypeID == "weapon")
            {
                itemType = ItemType.Weapon;
            }
            else if (itemTypeID == "armor")
            {
                itemType = ItemType.Armor;
            }
            if (HasItemOfType(itemType))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the first slot whose item id matches, skipping empty slots, or null.
        /// </summary>
        ItemSlotView GetItemSlotByItem(string itemID)
        {
            foreach (var slot in InventorySlots)
            {
                if (slot.Item != null)
                {
                    if (slot.Item.id.Equals(itemID))
                        return slot;
                }
            }
            return null;
        }
        /// <summary>
        /// Slot index follows list position. Example: two ids from the ink list become slots 0 and
        /// 1.
        /// </summary>
        InventoryData GetInventoryDataForStartingItems()
        {

            InventoryData inventoryData = new InventoryData();
            inventoryData.inventorySlots = new List<InventorySlotData>();

            string[] data = MonoSingleton<GamebookManager>.Instance.GetItemsFromInkList("_starting_stash_items");

            for (int i = 0; i < data.Length; i++)
            {
                var inventorySlot = new InventorySlotData();

                inventorySlot.index = i;
                inventorySlot.itemiD = data[i];

                inventoryData.inventorySlots.Add(inventorySlot);
            }

            return inventoryData;
        }

        /// <summary>
        /// The order matters: clear, then starting items, then the save, so saved data is applied
        /// last.
        /// </summary>
        public virtual void Load(GameSave gameSave)
        {
            UnsetInventory();
            LoadStartingItems();
            SetInventory(gameSave.stashInventory);
        }

    }
}
