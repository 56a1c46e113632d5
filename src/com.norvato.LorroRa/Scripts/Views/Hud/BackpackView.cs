/*
 * Backpack inventory built on BaseInventoryView. It answers the context menu's equip, consume, use
 * and drop requests and moves items to and from the character's equipped InventoryView. It raises
 * actions so other code can react to consumed, used, dropped or removed items. Load rebuilds the
 * contents from a save, granting the starting items only the first time.
 */
namespace LorroRa
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class BackpackView : BaseInventoryView<InventorySlotView>
    {
        public Action OnCharacterStatsUpdate;
        public Action<Item> OnItemConsumed;
        public Action<Item> OnItemUsed;
        public Action ItemDropped;
        public Action OnItemRemoved;

        GamebookManager gm;
        CharacterSheetView character;

        /* Mono */
        protected override void Awake()
        {
            base.Awake();
            gm = MonoSingleton<GamebookManager>.Instance;
            character = GetComponent<CharacterSheetView>();
        }

        /// <summary>
        /// Context menu handlers are hooked before base.OnEnable runs; contextMenu is inherited
        /// from the base view.
        /// </summary>
        protected override void OnEnable()
        {
            contextMenu.OnEquipItem += EquipItem;
            contextMenu.OnConsumeItem += ConsumeItem;
            contextMenu.OnUseItem += UseItem;
            contextMenu.OnDropItem += DropItem;

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            contextMenu.OnEquipItem -= EquipItem;
            contextMenu.OnConsumeItem -= ConsumeItem;
            contextMenu.OnUseItem -= UseItem;
            contextMenu.OnDropItem -= DropItem;

            base.OnDisable();
        }

        public void Load(GameSave gameSave)
        {
            UnsetInventory();
            // The game flag unset_backpack_items reads 0 until the starting items have been
            // granted once; it is then set, and the saved backpack is applied after them.
            if ((int)gm.GetValue("unset_backpack_items") == 0)
            {
                SetInventory(GetInventoryDataForStartingItems());
                gm.SetValue("unset_backpack_items", true);
            }

            SetInventory(gameSave.backpackInventory);
        }

        /// <summary>
        /// Non-consumables are ignored. The effect is applied and both actions fire while the item
        /// is still in its slot; then one unit of that item id is removed.
        /// </summary>
        public void ConsumeItem(ItemSlotView item)
        {
            var consumable = item.Item as IConsumable;

            if (consumable == null) return;

            consumable.Consume(MonoSingleton<GamebookManager>.Instance);
            OnItemConsumed?.Invoke(item.Item);
            OnCharacterStatsUpdate?.Invoke();
            ReduceItemQty(item.Item.id);
        }

        public void UseItem(ItemSlotView item)
        {
            var usable = item.Item as IUsable;

            if (usable == null) return;

            usable.Use(MonoSingleton<GamebookManager>.Instance);
            OnItemUsed?.Invoke(item.Item);

            // Permanent usables stay in the backpack after use.
            if (!usable.IsPermanent()) RemoveItem(item);
        }

        /// <summary>
        /// Acts only if itemSlot belongs to this backpack, and only after the player confirms the
        /// prompt. A dropped equipable records its largest attribute bonus, and a metal item sets
        /// the metal flag. ItemDropped fires for every confirmed drop, but the slot is kept when
        /// the item is the white sword.
        /// </summary>
        public void DropItem(ItemSlotView itemSlot)
        {
            foreach (var item in InventorySlots)
            {
                if (item != itemSlot) continue;

                ModalController.Instance.Choice("Cette action supprimera l'objet de votre inventaire. Êtes-vous sûr de vouloir le jeter?",
                () =>
                {
                    if (itemSlot.Item is ItemEquipable)
                    {
                        var loss = (itemSlot.Item as ItemEquipable).GetMaxAttributeBonus();
                        MonoSingleton<GamebookManager>.Instance.SetItemDroppedPassiveBonus(loss);
                    }

                    if (itemSlot.Item.isMetal)
                    {
                        MonoSingleton<GamebookManager>.Instance.SetItemDroppedIsMetal(true);
                    }

                    ItemDropped?.Invoke();

                    if (!itemSlot.Item.IsWhiteSword())
                    {
                        RemoveItem(itemSlot);
                        OnItemRemoved?.Invoke();
                    }
                },
                null);

                break;
            }
        }

        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            // Ignored during a drag or on an empty slot.
            if (InventoryController.Instance.draggedItem.IsDragged) return;
            if (item.SlotIsEmpty()) return;

            EquipItem(item);
        }

        /// <summary>
        /// When the character's InventoryView accepts the item, it leaves the backpack. Any item it
        /// displaced comes back into the backpack at the slot index AddItem reported.
        /// </summary>
        void EquipItem(ItemSlotView item)
        {
            Item itemSwapped;
            int swappedSlotIndex;
            if (character.GetComponent<InventoryView>().AddItem(item, out itemSwapped, out swappedSlotIndex))
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);
                RemoveItem(item);

                if (itemSwapped != null) AddItem(itemSwapped, swappedSlotIndex);
            }
        }

        /// <summary>
        /// Collects consumables plus usables marked as usable in combat.
        /// </summary>
        public List<Item> FindAllConsumableItems()
        {
            var items = new List<Item>();
            foreach (var i in InventorySlots)
            {
                if (i.Item is IConsumable) items.Add(i.Item);

                var useable = i.Item as IUsable;
                if (useable != null && useable.IsCombatUsable()) items.Add(i.Item);
            }

            return items;
        }

        /// <summary>
        /// Slot indexes follow the order of the starting array, so items A and B become slots 0 and
        /// 1; with no starting items the list is empty.
        /// </summary>
        private InventoryData GetInventoryDataForStartingItems()
        {
            var inventory = new InventoryData();
            inventory.inventorySlots = new List<InventorySlotData>();
            var startingItems = gm.GetStartingBackpackItems();
            if (startingItems != null)
            {
                for (int i = 0; i < startingItems.Length; i++)
                {
                    var invItem = new InventorySlotData();
                    invItem.index = i;
                    invItem.itemiD = startingItems[i].id;
                    inventory.inventorySlots.Add(invItem);
                }
            }
            return inventory;
        }
    }
}
