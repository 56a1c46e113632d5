/*
 * Serializable inventory: a list of slots, each with an index, an item ID and an amount that
 * defaults to one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
	[System.Serializable]
	public class InventorySlotData
	{
		public int index;
		public string itemiD;
		public int amount = 1;
	}

	[System.Serializable]
	public class InventoryData
	{
		public List<InventorySlotData> inventorySlots;
	}
}
