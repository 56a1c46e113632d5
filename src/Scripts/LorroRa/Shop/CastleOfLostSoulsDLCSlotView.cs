/*
 * Shows the Castle of Lost Souls DLC slot in the shop. The slot refreshes from the DLC check once
 * in Awake, then again whenever the DLC manager or the settings report a change while the slot is
 * enabled. OnEnable adds both subscriptions and OnDisable removes them. BeforeFilter swaps in the
 * Nintendo not-installed entry for the Nintendo shop.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class CastleOfLostSoulsDLCSlotView : DLCSlotView {
        protected override void Awake() {
            base.Awake();
            RefreshView(gm.IsCastleOfLostSoulsDLC());
        }
        
        private void OnEnable() {
            MonoSingleton<NintendoDLCManager>.Instance.OnDLCStateChange += OnDLCStateChanged;
            MonoSingleton<SettingsManager>.Instance.OnSettingsUpdated += OnDLCStateChanged;
        }
        
        private void OnDisable() {
            MonoSingleton<NintendoDLCManager>.Instance.OnDLCStateChange -= OnDLCStateChanged;
            MonoSingleton<SettingsManager>.Instance.OnSettingsUpdated -= OnDLCStateChanged;
        }

        /// <summary>
        /// Refreshes are skipped while a menu dialogue is open, so the slot keeps its old state
        /// until the next DLC or settings event.
        /// </summary>
        private void OnDLCStateChanged() {
            if (MenuController.Instance.IsDialogueVisible()) {
                return;
            }
            
            RefreshView(gm.IsCastleOfLostSoulsDLC());
        }

        protected override void BeforeFilter() {
            if (GetShopState() == ShopState.Nintendo) {
                DLCNotInstalled = DLCNotInstalledNintendo;
            }
        }
    }
}                        
