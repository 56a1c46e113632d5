/*
 * Keeps a DLC slot in step with whether the Feathered Lands DLC is available: it refreshes on wake
 * and again whenever the DLC manager or the settings report a change, unless a menu dialogue is
 * showing. Under the Nintendo shop state, the Nintendo variant replaces the not-installed content
 * before filtering.
 */
using UnityEngine;

namespace LorroRa
{
    public class FeatheredLandsiDLCSlotView : DLCSlotView
    {
        protected override void Awake()
        {
            base.Awake();
            RefreshView(gm.IsFeatheredLandsDLC());
        }

        void OnEnable()
        {
            // Both events go to one handler; OnDisable removes the same pair.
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
            if (MenuController.Instance.IsDialogueVisible())
                return;
            
            RefreshView(gm.IsFeatheredLandsDLC());
        }

        protected override void BeforeFilter()
        {
            if (GetShopState() == ShopState.Nintendo)
            {
                DLCNotInstalled = DLCNotInstalledNintendo;
            }
        }
    }
}
