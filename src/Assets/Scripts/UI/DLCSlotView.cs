/*
 * Shows whether one DLC is installed, through a check or cross icon, one of two buttons and
 * tooltip texts built from inspector strings. Subclasses call RefreshView with the install state.
 * It runs the BeforeFilter hook, swaps the icons and buttons, rewrites the tooltips and raises
 * OnDLCSlotUpdate. The active shop from GetShopState picks the tooltip variants and the store page
 * that OnPurchaseButtonClick opens. Since GetShopState returns ShopState.GOG, Start keeps the slot
 * shown, and a purchase click opens DLCGOGURL.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class DLCSlotView : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of each RefreshView, once the visible button is final, so listeners
        /// can rebuild navigation.
        /// </summary>
        public System.Action OnDLCSlotUpdate;

        /// <summary>
        /// These strings are serialized, so values set in the inspector replace the initializers
        /// shown here.
        /// </summary>
        [TextArea]
        [SerializeField] protected string DLCInstalled = "<i><color=#68B563>The DLC has been installed.</color></i>";
        [TextArea]
        [SerializeField] protected string DLCIncludedInBaseGame = "<i><color=#68B563>The DLC is included in the base game.</color></i>";
        [TextArea]
        [SerializeField] protected string DLCNotInstalled = "<i><color=#ec4e2e>The DLC is missing. It's available for purchase on Steam and GOG!</color></i>";
        [TextArea]
        [SerializeField] protected string DLCNotInstalledNintendo = "<i><color=#ec4e2e>The downloadable content is missing. It's available for purchase on Nintendo eShop!</color></i>";
        [TextArea]
        [SerializeField] protected string DLCSteamURL = "https://store.steampowered.com/app/2301070/LorroRa__Lords_of_the_Rising_Sun/";
        [TextArea]
        [SerializeField] protected string DLCGOGURL = "https://www.gog.com/en/game/lorrora_lords_of_the_rising_sun";
        [TextArea(10, 10)]
        [SerializeField] protected string DLCInfoText = "";
        [TextArea(10, 10)]
        [SerializeField] protected string DLCInfoTextNintendo = "";
        [TextArea]
        [SerializeField] protected string DLCAdditionalInfo = "<i>Left click to open store page in browser.</i>";
        [TextArea]
        [SerializeField] protected string DLCAdditionalInfoNintendo = "<i>Press A to open the Nintendo eShop.</i>";

        [SerializeField] private Button isActiveBtn;
        [SerializeField] private Button isInActiveBtn;
        [SerializeField] private Image check;
        [SerializeField] private Image cross;
        [SerializeField] private InfoTextView[] tooltipInfos;

        protected GamebookManager gm;

        protected virtual void Awake()
        {
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        protected virtual void Start()
        {
            // Hides the whole slot when no shop applies; ShopState.GOG differs from None, so the
            // slot stays active.
            gameObject.SetActive(GetShopState() != ShopState.None);
        }

        /// <summary>
        /// Hook that subclasses can override; it runs before anything else in RefreshView.
        /// </summary>
        protected virtual void BeforeFilter() { }

        protected void RefreshView(bool isDLCActive)
        {
            BeforeFilter();

            // Exactly one of each pair is shown and interactable, which is what GetActiveDLCButton
            // relies on.
            check.gameObject.SetActive(isDLCActive);            
            cross.gameObject.SetActive(!isDLCActive);

            isActiveBtn.interactable = isDLCActive;
            isInActiveBtn.interactable = !isDLCActive;

            isActiveBtn.gameObject.SetActive(isDLCActive);
            isInActiveBtn.gameObject.SetActive(!isDLCActive);

            // Each tooltip is rebuilt from scratch: the info text, a blank line, then the
            // installed or missing status.
            foreach (var tooltipInfo in tooltipInfos)
            {
                tooltipInfo.desc = UpdateTextForNintendoSwitch(DLCInfoText);
                // The alternate info text is used for the Nintendo shop state and also for fonts
                // above large, whatever the shop.
                if (GetShopState() == ShopState.Nintendo || MonoSingleton<SettingsManager>.Instance.IsUIFontAboveLarge())
                {
                    tooltipInfo.desc = UpdateTextForNintendoSwitch(DLCInfoTextNintendo);
                }

                // Adds the blank line between the info text and the status line.
                tooltipInfo.desc += "\n\n";

                tooltipInfo.desc += isDLCActive ? UpdateTextForNintendoSwitch(DLCInstalled) : UpdateTextForNintendoSwitch(DLCNotInstalled);

            }

            // Additional info is only rewritten for handheld devices or the Nintendo shop; in all
            // other cases the tooltip keeps its current value.
            if (MonoSingleton<SettingsManager>.Instance.IsHandheldDevice() || GetShopState() == ShopState.Nintendo)
            {
                foreach (var tooltipInfo in tooltipInfos)
                {
                    tooltipInfo.additional_info = DLCAdditionalInfo;
                    // A handheld has no mouse, so "Left click" becomes "Tap" in the copied text.
                    tooltipInfo.additional_info = tooltipInfo.additional_info.Replace("Left click", "Tap");

                    if (GetShopState() == ShopState.Nintendo)
                    {
                        // For the Nintendo shop state this overrides the "Tap" text set just
                        // above.
                        tooltipInfo.additional_info = UpdateTextForNintendoSwitch(DLCAdditionalInfoNintendo);
                    }
                }
            }

            // Null-conditional, so a slot with no subscribers updates silently.
            OnDLCSlotUpdate?.Invoke();
        }

        public void UpdateRightNav(GameObject navRightObject)
        {
            GetActiveDLCButton().UpdateNavigation(navRightObject, NavigationDirection.Right);
        }

        public void UpdateLeftNav(GameObject navLeftObject)
        {
            GetActiveDLCButton().UpdateNavigation(navLeftObject, NavigationDirection.Left);
        }

        /// <summary>
        /// IsActive is false while the active button's GameObject is hidden, so this returns
        /// whichever of the two buttons RefreshView left visible.
        /// </summary>
        public Button GetActiveDLCButton()
        {
            if (!isActiveBtn.IsActive())
            {
                return isInActiveBtn;
            }

            return isActiveBtn;
        }

        /// <summary>
        /// Plays the click sound and logs before opening a store page.
        /// </summary>
        public void OnPurchaseButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            Debug.Log("Opening Store page...");

            // Only Steam and GOG open a URL; the Nintendo state and any other state do nothing.
            switch (GetShopState())
            {
                case ShopState.Steam:
                    Application.OpenURL(DLCSteamURL);
                    break;
                case ShopState.GOG:
                    Application.OpenURL(DLCGOGURL);
                    break;
                case ShopState.Nintendo:
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces every "DLC" only for the Nintendo shop state, so "The DLC has been installed."
        /// becomes "The downloadable content has been installed."; other states get the text
        /// unchanged.
        /// </summary>
        public string UpdateTextForNintendoSwitch(string text)
        {
            if (text.Contains("DLC") && GetShopState() == ShopState.Nintendo)
            {
                text = text.Replace("DLC", "downloadable content");
            }

            return text;
        }

        /// <summary>
        /// Fixed to ShopState.GOG; every branch above that reads the shop state follows from this
        /// value.
        /// </summary>
        protected ShopState GetShopState()
        {
            return ShopState.GOG;
        }
    }
}
