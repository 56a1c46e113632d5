/*
 * Tickets shop in which buying a transport item triggers the story's map choice for its
 * destination knot instead of storing the item.
 */
using UnityEngine;
namespace LorroRa
{
	public class TicketsShopView : ShopView
	{
		public Transform noTicketsForSale;

		public override void Validate(Item item)
		{
			base.Validate(item);
		}

		public override void PlaceItemIntoInventorySlot(Item item, int stackAmount = 1)
		{
			ItemTransport itemTransport = item as ItemTransport;
			// A null item or one that is not a transport item only logs an error.
			if (itemTransport == null)
			{
				Debug.LogError("Trying to buy an tem in the tickets shop that is null!");
			}
			else
			{
				StoryController.Instance.OnMapChoiceTriggered(itemTransport.DestinationKnotID);
			}
		}
	}
}
