/*
 * Shop slot for a crew offer: the item's name is its title, and the title uses the Crew frame
 * color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class CrewSlotView : ShopSlotView
    {
        public override void Init(Item item)
        {
            base.Init(item);
            // Runs after base.Init, so the slot's title ends up as the item name.
            itemTitle.text = item.name;
        }

        protected override void Update()
        {
            base.Update();

            // Reapplied every frame after base.Update, so the Crew frame color is what the title
            // shows.
            itemTitle.color = FrameHelper.Instance.Colors[FrameType.Crew];
        }
    }
}
