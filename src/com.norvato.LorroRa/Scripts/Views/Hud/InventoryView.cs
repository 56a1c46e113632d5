namespace LorroRa
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The hero's equipment: the EquipmentSlotViews of the character sheet, one per EquipmentType.
    /// An item in a slot gives the hero its stat modifiers (ItemEquipable.Equip) until it leaves the slot (Unequip).
    /// Two slots hold weapons: the melee weapon (Mainhand) and the ranged weapon (Ranged). The hero fights with one of
    /// them, the active one, and only the active weapon's modifiers apply (range, damage, AP cost...); SwapWeapons
    /// switches between them. An empty active slot means the hero fights unarmed.
    /// The active weapon is kept in ink (get_weapon_state / set_melee, set_ranged, set_unarmed): read here, written
    /// by InventoryController.StoreActiveWeaponStatus when the game is saved.
    /// </summary>
    public class InventoryView : BaseInventoryView<EquipmentSlotView>
    {
        public Action OnCharacterStatsUpdate;
        public Action OnWeaponsEquipUnequip;

        GamebookManager gm;
        BackpackView backpack;
        bool isRangedActive;
        ItemEquipable appliedWeapon;

        /* Mono */
        protected override void Awake()
        {
            base.Awake();
            // the weapon slots of the tab not shown are inactive: take them too
            InventorySlots = GetComponentsInChildren<EquipmentSlotView>(true);
            gm = MonoSingleton<GamebookManager>.Instance;
            backpack = GetComponent<BackpackView>();

            foreach (var slot in InventorySlots)
            {
                slot.OnPlaceItemIntoSlot += OnItemEquipped;
                slot.OnRemoveItemFromSlot += OnItemUnequipped;
            }

            // Without a GamebookManager the melee slot stays active.
            if (gm != null) isRangedActive = gm.GetWeaponStatus() == WeaponStatus.Ranged;
        }

        protected override void OnEnable()
        {
            contextMenu.OnUnequipItem += UnequipItem;

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            contextMenu.OnUnequipItem -= UnequipItem;

            base.OnDisable();
        }

        public void Load(GameSave gameSave)
        {
            // Slots are emptied first so starting items go into free slots.
            UnsetInventory();
            WeaponStatus weaponStatus = gm.GetWeaponStatus();
            isRangedActive = weaponStatus == WeaponStatus.Ranged;

            // Starting items are equipped on the first load only; the flag is set right after.
            if ((int)gm.GetValue(Constants.UNSET_STARTING_EQUIPPED) == 0)
            {
                EquipStartingItems();
                gm.SetValue(Constants.UNSET_STARTING_EQUIPPED, true);
            }

            SetInventory(gameSave.equippedInventory);

            // unarmed with a weapon in the other slot: the hero had swapped to the empty one
            if (weaponStatus == WeaponStatus.Unarmed && GetEquippedWeapon() != null) SwapWeapons();
        }

        /// <summary>
        /// Equips the item of a slot (of the backpack) into the first equipment slot that takes it: onto the same item's
        /// stack, else into an empty slot, else in place of the item there. What does not stay equipped comes back in
        /// swappedItem and swappedAmount (the item taken off, or what did not fit on the stack) for the caller to keep.
        /// </summary>
        public bool AddItem(ItemSlotView itemSlot, out Item swappedItem, out int swappedAmount)
        {
            swappedItem = null;
            swappedAmount = 0;

            if (itemSlot == null || itemSlot.Item == null) return false;

            Item item = itemSlot.Item;
            // An item reporting no amount still counts as one.
            int amount = Mathf.Max(1, itemSlot.GetAmount());
            EquipmentSlotView target = null;

            foreach (var slot in InventorySlots)
            {
                if (slot.SlotIsDisabled() || !slot.CanReceiveItem(item)) continue;

                if (slot.Item != null && slot.Item.id == item.id)
                {
                    // A full stack is passed over; another slot may still take the item.
                    if (slot.GetAmount() >= item.maximumStacks) continue;

                    int total = slot.GetAmount() + amount;
                    slot.SetAmount(Mathf.Min(total, item.maximumStacks));
                    // Example: stack limit 5, slot at 4, adding 3 leaves the slot at 5 and hands
                    // back the item with swappedAmount 2.
                    if (total > item.maximumStacks)
                    {
                        swappedItem = item;
                        swappedAmount = total - item.maximumStacks;
                    }
                    return true;
                }

                // The first accepting slot is kept unless an empty one turns up, and the first
                // empty one wins.
                if (target == null || (target.Item != null && slot.Item == null))
                {
                    target = slot;
                }
            }

            if (target == null) return false;

            // Taking the old item out first fires its unequip, so its modifiers are gone before
            // the new item's apply.
            if (target.Item != null)
            {
                swappedItem = target.Item;
                swappedAmount = Mathf.Max(1, target.GetAmount());
                target.RemoveItemFromSlot();
            }

            target.PlaceItemIntoSlot(item, amount);
            return true;
        }

        public override void TransferItemWithoutDrag(ItemSlotView item)
        {
            // Clicking to unequip is ignored while an item is being dragged.
            if (InventoryController.Instance.draggedItem.IsDragged) return;

            UnequipItem(item);
        }

        void UnequipItem(ItemSlotView item)
        {
            if (item == null || item.SlotIsEmpty() || item.SlotIsDisabled()) return;
            // Only this view's slots are handled.
            if (Array.IndexOf(InventorySlots, item) < 0) return;

            int amount = Mathf.Max(1, item.GetAmount());
            // Nothing moves unless the backpack has room for the whole amount; the item stays
            // equipped.
            if (backpack == null || !backpack.CanAddItem(item.Item, amount)) return;

            MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);
            // The item is read before RemoveItem empties the slot.
            Item unequipped = item.Item;
            RemoveItem(item);
            backpack.AddItem(unequipped, amount);
        }

        /* Weapons */
        public Weapon GetEquippedWeapon()
        {
            EquipmentSlotView slot = GetActiveWeaponSlot();
            if (slot == null) return null;

            return slot.Item as Weapon;
        }

        public WeaponStatus GetActiveWeapon()
        {
            // An empty active slot means unarmed, even with a weapon in the other slot.
            if (GetEquippedWeapon() == null) return WeaponStatus.Unarmed;

            return isRangedActive ? WeaponStatus.Ranged : WeaponStatus.Melee;
        }

        public bool IsWeaponSwawpAvailable()
        {
            // A swap is offered if either weapon slot holds a weapon.
            return GetWeaponIn(GetWeaponSlot(EquipmentType.Mainhand)) != null || GetWeaponIn(GetWeaponSlot(EquipmentType.Ranged)) != null;
        }

        public void SwapWeapons()
        {
            // The toggle happens even when the other slot is empty; the hero is then unarmed.
            isRangedActive = !isRangedActive;
            RefreshActiveWeapon(null);
            OnCharacterStatsUpdate?.Invoke();
        }

        public void LoseWeapon()
        {
            EquipmentSlotView slot = GetActiveWeaponSlot();
            // Only a removable weapon in the active slot is lost.
            if (slot == null || !(slot.Item is Weapon) || !slot.Item.IsItemRemovable()) return;

            RemoveItem(slot);
        }

        /* Armour */
        public ItemEquipable GetEquippedArmor()
        {
            foreach (var slot in InventorySlots)
            {
                if (slot.equipmentType == EquipmentType.Armor && slot.Item != null)
                {
                    return slot.Item as ItemEquipable;
                }
            }
            return null;
        }

        public void LoseArmor()
        {
            foreach (var slot in InventorySlots)
            {
                if (slot.equipmentType == EquipmentType.Armor && slot.Item != null && slot.Item.IsItemRemovable())
                {
                    RemoveItem(slot);
                    return;
                }
            }
        }

        /// <summary>
        /// In the heat (combat encounters with isHeatPenalty) the protection of equipment not made for it weighs on
        /// the hero: the defence bonus of each equipped item that is not heat resistant.
        /// </summary>
        public int GetHeatPenalties()
        {
            int penalty = 0;
            foreach (var slot in InventorySlots)
            {
                ItemEquipable item = slot.Item as ItemEquipable;
                if (item != null && !item.isHeatResistant)
                {
                    // Example: two worn items that are not heat resistant, with defence 2 and 3,
                    // give a penalty of 5.
                    penalty += item.GetDefenceBonus();
                }
            }
            return penalty;
        }

        /* Internal */
        void OnItemEquipped(ItemSlotView slot)
        {
            ItemEquipable item = slot.Item as ItemEquipable;
            EquipmentSlotView equipmentSlot = slot as EquipmentSlotView;

            // Weapon slots never call Equip here; RefreshActiveWeapon applies only the active
            // weapon.
            if (IsWeaponSlot(equipmentSlot))
            {
                RefreshActiveWeapon(null);
                OnWeaponsEquipUnequip?.Invoke();
            }
            else if (item != null && HasCharacter())
            {
                item.Equip(gm.character);
            }

            OnCharacterStatsUpdate?.Invoke();
        }

        void OnItemUnequipped(ItemSlotView slot)
        {
            ItemEquipable item = slot.Item as ItemEquipable;
            EquipmentSlotView equipmentSlot = slot as EquipmentSlotView;

            if (IsWeaponSlot(equipmentSlot))
            {
                // The slot still holds the leaving item during this event, so it is passed in to
                // be counted as empty.
                RefreshActiveWeapon(equipmentSlot);
                OnWeaponsEquipUnequip?.Invoke();
            }
            else if (item != null && HasCharacter())
            {
                item.Unequip(gm.character);
                // the modifiers are kept by item: give back those of the same item still worn in another slot
                foreach (var other in InventorySlots)
                {
                    if (other != slot && other.Item == item && !IsWeaponSlot(other))
                    {
                        item.Equip(gm.character);
                    }
                }
            }

            OnCharacterStatsUpdate?.Invoke();
        }

        // Gives the hero the modifiers of the active weapon only (leaving: the slot being emptied, if any).
        void RefreshActiveWeapon(EquipmentSlotView leaving)
        {
            EquipmentSlotView activeSlot = GetActiveWeaponSlot();
            ItemEquipable weapon = activeSlot == null || activeSlot == leaving ? null : activeSlot.Item as ItemEquipable;

            // appliedWeapon is what the character wears. The old weapon comes off before the new
            // one goes on, so two weapons' modifiers never apply together.
            if (weapon != appliedWeapon && HasCharacter())
            {
                if (appliedWeapon != null) appliedWeapon.Unequip(gm.character);
                if (weapon != null) weapon.Equip(gm.character);
            }
            appliedWeapon = weapon;

            RefreshWeaponHighlights(leaving);
        }

        void RefreshWeaponHighlights(EquipmentSlotView leaving)
        {
            EquipmentSlotView activeSlot = GetActiveWeaponSlot();
            foreach (var slot in new[] { GetWeaponSlot(EquipmentType.Mainhand), GetWeaponSlot(EquipmentType.Ranged) })
            {
                // Slots without a highlight component are skipped.
                if (slot == null || slot.GetComponent<ItemSlotHighlight>() == null) continue;

                if (slot == activeSlot && slot != leaving && GetWeaponIn(slot) != null)
                {
                    slot.HighlightSlotActiveWeapon();
                }
                else
                {
                    slot.DeHighlightSlot();
                }
            }
        }

        void EquipStartingItems()
        {
            Item[] startingItems = gm.GetStartingEquipmentItems();
            if (startingItems == null) return;

            foreach (var item in startingItems)
            {
                foreach (var slot in InventorySlots)
                {
                    // Each starting item takes the first empty slot that accepts it; an item with
                    // no such slot is not placed.
                    if (slot.Item == null && slot.CanReceiveItem(item))
                    {
                        slot.PlaceItemIntoSlot(item);
                        break;
                    }
                }
            }
        }

        EquipmentSlotView GetActiveWeaponSlot()
        {
            return GetWeaponSlot(isRangedActive ? EquipmentType.Ranged : EquipmentType.Mainhand);
        }

        EquipmentSlotView GetWeaponSlot(EquipmentType equipmentType)
        {
            if (InventorySlots == null) return null;

            foreach (var slot in InventorySlots)
            {
                // The first slot of that type is the weapon slot.
                if (slot.equipmentType == equipmentType) return slot;
            }
            return null;
        }

        bool IsWeaponSlot(EquipmentSlotView slot)
        {
            return slot != null && (slot == GetWeaponSlot(EquipmentType.Mainhand) || slot == GetWeaponSlot(EquipmentType.Ranged));
        }

        Weapon GetWeaponIn(EquipmentSlotView slot)
        {
            if (slot == null) return null;

            return slot.Item as Weapon;
        }

        bool HasCharacter()
        {
            return gm != null && gm.character != null;
        }
    }
}
