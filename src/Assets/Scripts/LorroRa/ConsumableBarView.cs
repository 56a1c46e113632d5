/*
 * A strip that lists the backpack's consumable items, one unit each, and spends the matching
 * backpack item when a slot is clicked. SetInventory rebuilds the strip from the backpack.
 * OnEnable and OnDisable wire each slot's left click to OnItemLeftClicked, which raises
 * OnItemConsumed after acting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LorroRa
{
	public class ConsumableBarView : BaseInventoryView<ConsumableItemSlotView>
	{
		InventoryController inventoryController;
		private List<Item> consumables = new List<Item>(); 

		public Action OnItemConsumed;
		protected override void Awake()
		{
			base.Awake();	
			inventoryController = InventoryController.Instance;
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			for (int i = 0; i < InventorySlots.Length; i++)
				InventorySlots[i].OnItemLeftClick += OnItemLeftClicked;
		}

		protected override void OnDisable()
		{
			for (int i = 0; i < InventorySlots.Length; i++)
				InventorySlots[i].OnItemLeftClick -= OnItemLeftClicked;
			base.OnDisable();
		}
		public void SetInventory()
		{
			UnsetInventory();
			consumables = inventoryController.backpack.FindAllConsumableItems();

			if (consumables == null)
				return;
				
			foreach(Item c in consumables)
			{
				AddItem(c, 1);
			}
		}
		public void OnItemLeftClicked(ItemSlotView itemSlot)
		{
			// The backpack slot is found by item id; when the backpack no longer holds the item,
			// the method returns early and raises no event.
			var itemSlotInBackpack = inventoryController.backpack.GetFirstItemSlotWithItemByItemID(itemSlot.Item.id);
			if (itemSlotInBackpack == null)
				return;
			if (itemSlot.Item is IConsumable)
			{
				inventoryController.backpack.ConsumeItem(itemSlotInBackpack);
				RemoveItem(itemSlot);
			}
			else if (itemSlot.Item is IUsable)
			{
				inventoryController.backpack.UseItem(itemSlotInBackpack);
				// A transport item is used but stays in the bar.
				if( ! (itemSlot.Item is ItemTransport))
					RemoveItem(itemSlot);
			}
			OnItemConsumed?.Invoke();
		}
		public override void TransferItemWithoutDrag(ItemSlotView item)
		{
		}
	}
}
