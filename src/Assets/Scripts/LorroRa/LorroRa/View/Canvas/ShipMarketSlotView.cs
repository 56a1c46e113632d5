/*
 * Forces a ship market slot's buy value text to overflow horizontally instead of wrapping. The
 * setting is applied on enable, on start and after every settings update. The settings event is
 * subscribed only while the slot is enabled, and OnDisable removes the handler again.
 */
namespace LorroRa
{
    public class ShipMarketSlotView : ShopSlotView
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            MonoSingleton<SettingsManager>.Instance.OnSettingsUpdated += AdjustBuyValueHorizontalWrapMode;
            // Applied right away as well, because the event fires only on later settings changes.
            AdjustBuyValueHorizontalWrapMode();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            MonoSingleton<SettingsManager>.Instance.OnSettingsUpdated -= AdjustBuyValueHorizontalWrapMode;
        }

        protected override void Start()
        {
            base.Start();
            AdjustBuyValueHorizontalWrapMode();
        }

        private void AdjustBuyValueHorizontalWrapMode()
        {
            buyValue.horizontalOverflow = UnityEngine.HorizontalWrapMode.Overflow;
        }
    }
}
