/*
 * Shop slot that, after base setup, shows the item's name as its title.
 */
namespace LorroRa
{
	public class TicketSlotView : ShopSlotView
	{
		public override void Init(Item item)
		{
			base.Init(item);
			itemTitle.text = item.name;
		}
	}
}
