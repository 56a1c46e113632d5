/*
 * Specializes DLCSlotView for the Akatsurai DLC. The slot is refreshed from gm.IsAkatsuraiDLC() on
 * Awake and whenever the Nintendo DLC state or the settings change, except while a menu dialogue
 * is visible.
 */
namespace LorroRa
{
    public class AkatsuraiDLCSlotView : DLCSlotView
    {
        protected override void Awake()
        {
            base.Awake();
            this.RefreshView(gm.IsAkatsuraiDLC());
        }

        void OnEnable()
        {
            MonoSingleton<NintendoDLCManager>.Instance.OnDLCStateChange += OnDLCStateChanged;
            MonoSingleton<SettingsManager>.Instance.OnSettingsUpdated += OnDLCStateChanged;
        }

        void OnDisable()
        {
            MonoSingleton<NintendoDLCManager>.Instance.OnDLCStateChange -= OnDLCStateChanged;
            MonoSingleton<SettingsManager>.Instance.OnSettingsUpdated -= OnDLCStateChanged;
        }

        private void OnDLCStateChanged()
        {
            if(MenuController.Instance.IsDialogueVisible())
            {
                return;
            }
            this.RefreshView(gm.IsAkatsuraiDLC());
        }

        /// <summary>
        /// Runs the base Start; then, on the Nintendo shop state, assigns DLCInstalled from
        /// UpdateTextForNintendoSwitch applied to DLCIncludedInBaseGame.
        /// </summary>
        protected override void BeforeFilter()
        {
            base.Start();
            if (GetShopState() == ShopState.Nintendo)
            {
                this.DLCInstalled = UpdateTextForNintendoSwitch(DLCIncludedInBaseGame);
            }
        }
    }
}
