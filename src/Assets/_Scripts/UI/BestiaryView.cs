/*
 * Drives the bestiary dialogue. Tab clicks call RefreshView with the tab's world area. Entry
 * clicks arrive at OnShowDetailsViewClick, which stores the unit in currentUnit and fills the
 * overview and stats panels. The overview and stats tabs then switch between the enemy figure and
 * the stats container. Update maps gamepad input to scrolling and tab switching, and selecting an
 * entry scrolls the list to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace LorroRa {
    public partial class BestiaryView : DialogueView {

        [Header ("Defaults")]
        [SerializeField] private Toggle currentPlaythroughToggle = default;
        [SerializeField] private BestiaryTabView overviewTab = default;
        [SerializeField] private BestiaryTabView statsTab = default;
        [SerializeField] private Text emptyText = default;
        [SerializeField] private Transform statsContainer = default;
        [SerializeField] private ScrollRect scrollRect = default;
        [SerializeField] private Scrollbar scrollbar = default;

        [Header ("Enemy Overview")]
        [SerializeField] private Image enemyFigure = default;
        [SerializeField] private RawImage enemyFigureAlt = default;
        [SerializeField] private Text enemyTitle = default;
        [SerializeField] private Text orderNumber = default;


        [Header ("Enemy Stats")]
        [SerializeField] private Image enemyAvatar = default;
        [SerializeField] private Text enemySubtitle = default;
        [SerializeField] private Text rankValue = default;
        [SerializeField] private Text offenceValue = default;
        [SerializeField] private Text defenceValue = default;
        [SerializeField] private Text staminaValue = default;
        [SerializeField] private Text damageValue = default;
        [SerializeField] private Text actionPointsValue = default;
        [SerializeField] private Text rangeValue = default;
        [SerializeField] private Text descValue = default;

        [Header ("Location enemies")]
        [SerializeField] private Text totalEntriesRevealed = default;
        [SerializeField] private Text areaEntriesRevealed = default;
        [SerializeField] private Text areaEntriesRevealedValue = default;
        [SerializeField] private List<BestiaryTabView> tabs = default;
        [SerializeField] private Transform entriesContainer = default;
        [SerializeField] private BestiaryEntryView bestiaryEntryPrefab = default;

        /// <summary>
        /// Holds the unit last passed to OnShowDetailsViewClick. While it is null,
        /// ToggleEnemyFigure and OnOverViewTabClick skip their unit-specific parts.
        /// </summary>
        private UnitData currentUnit;
        /// <summary>
        /// The subscribe helpers return early while this is null.
        /// </summary>
        private List<BestiaryEntryView> bestiaryEntries;
        /// <summary>
        /// The right stick's vertical axis takes priority. LT is read only when the stick is at
        /// rest, and RT only when LT is not pressed. Tab switches happen only if the tab objects
        /// are active, which OnShowDetailsViewClick allows only for identified units.
        /// </summary>
        protected override void Update () {
            base.Update();
            if (!isVisible) return;
            float axisValue = InputManager.GetAxis("VerticalRight");
            // While the stick is held, the scrollbar moves by 0.1 per frame, so it crosses its
            // whole 0–1 range in about ten frames.
            if (axisValue > 0f) {
                OnScrollBotBtnClick();
            }else if (axisValue < 0f) {
                OnScrollTopBtnClick();
            }else {
                float axisValueLT = InputManager.GetAxis("JoystickLT");
                if (axisValueLT > 0f) {
                    if (overviewTab.gameObject.activeSelf) {
                        // The toggle is set without notification, and the click handler is called
                        // directly instead.
                        overviewTab.GetToggle().SetIsOnWithoutNotify(true);
                        OnOverViewTabClick();
                    }
                }
                else {
                    float axisValueRT = InputManager.GetAxis("JoystickRT");
                    if (axisValueRT > 0f) {
                        if (statsTab.gameObject.activeSelf) {
                            statsTab.GetToggle().SetIsOnWithoutNotify(true);
                            OnStatsTabClick();
                        }
                    }
                }
            }
        }
        public override void Show() {
            base.Show();
            // Opening always starts on the Isle of Druids area, whatever tab was active before.
            RefreshView(WorldmapArea.IsleOfDruids);
        }

        private void OnScrollTopBtnClick () {
            scrollbar.value -= 0.1f;
        }
        private void OnScrollBotBtnClick () {
            scrollbar.value += 0.1f;
        }
        private void HandleJoystickSelection () {
            if (!isVisible) return;
            // Runs only with an active joystick. It makes the active tab the default selection,
            // then starts SelectUIDelayed with a 0.2 s delay.
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) return;
            SetDefaultSelectUI(GetActiveTab().gameObject);
            StartCoroutine(SelectUIDelayed(0.2f));
        }
        private void OnSelectDisplayRightArea (GameObject gameObject) {
            // The selected object must have a BestiaryTabView among its parents.
            OnTabClick(gameObject.GetComponentInParent<BestiaryTabView>());
        }
        /// <summary>
        /// Call this paired with SelectEntryUnsubscribe on the same entries, or handlers stay
        /// attached to old entries.
        /// </summary>
        private void SelectEntrySubscribe () {
            if (bestiaryEntries == null) return;
            foreach (BestiaryEntryView entry in bestiaryEntries) {
                entry.GetComponentInChildren<UISelectable>().OnSelected += OnEntryButtonSelect;
            }        
        }
        private void SelectEntryUnsubscribe () {
            if (bestiaryEntries == null) return;
            foreach (BestiaryEntryView entry in bestiaryEntries) {
                entry.GetComponentInChildren<UISelectable>().OnSelected -= OnEntryButtonSelect;
            }
        }
        /// <summary>
        /// Maps the entry's index to a scroll position. With 5 entries, index 3 gives 3/4 = 0.75,
        /// so verticalNormalizedPosition becomes 0.25; index 4 reaches 0, the bottom. With 11
        /// entries, index 9 gives 0.9, which snaps to 1, so the last entries scroll fully down.
        /// </summary>
        private void OnEntryButtonSelect (GameObject entryAvatarButton) {
            int entriesAmount = bestiaryEntries.Count;
            int entryIndex = GetSelectedTabIndex(entryAvatarButton);
            // The count is checked after the lookup; with no entries the lookup just returns 0.
            if (entriesAmount == 0) return;
            float normalizedPosition = entriesAmount > 1 ? (float)entryIndex / ((float)entriesAmount - 1f) : 0f; 
            if (normalizedPosition >= 0.9f) normalizedPosition = 1;
            scrollRect.verticalNormalizedPosition = 1f - normalizedPosition;
        }
        /// <summary>
        /// Returns 0 when no entry matches, which is the same result as the first entry.
        /// </summary>
        private int GetSelectedTabIndex (GameObject entryAvatarButton) {
            int selectedTabIndex = 0;
            for (int i = 0; i < bestiaryEntries.Count; i++) {
                if (bestiaryEntries[i].highlighter.gameObject.Equals(entryAvatarButton)) {
                    selectedTabIndex = i;
                    break;
                }
            }
            return selectedTabIndex;
        }
        #region CALLBACKS
        public void OnTabClick(BestiaryTabView bestiaryTabView) {
            if (!isVisible) return;

            foreach (BestiaryTabView tab in tabs) {
                // Other tabs are switched off without firing their events, so only the clicked tab
                // stays on. The clicked tab itself is not touched.
                if (!tab.Equals(bestiaryTabView) && tab.GetComponent<Toggle>().isOn) {
                    tab.GetComponent<Toggle>().SetIsOnWithoutNotify(false);
                }
            }
            MonoSingleton<SoundManager>.Instance.PlaySingle("Page 01");
            
            RefreshView(bestiaryTabView.WorldmapArea);
        }
        public void OnShowDetailsViewClick (UnitData enemyData, bool isIdentified) {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            currentUnit = enemyData;
            statsContainer.gameObject.SetActive(false);
            emptyText.gameObject.SetActive(false);
            orderNumber.gameObject.SetActive(true);
            // Shows "orderID/total": an orderID of 12 among 80 enemies gives "12/80".
            orderNumber.text = enemyData.orderID.ToString()+"/"+BestiaryController.Instance.GetEnemies().Count.ToString();
            ToggleEnemyFigure(true,isIdentified);
            // Unidentified units hide both tabs, so their stats cannot be opened, not even with
            // the triggers.
            overviewTab.gameObject.SetActive(isIdentified);
            statsTab.gameObject.SetActive(isIdentified);

            // Stats tab
            enemySubtitle.text = enemyData.title;
            enemyAvatar.sprite = enemyData.avatar;
            rankValue.text = "Niveau "+enemyData.rank.ToString();
            
            // "the_enemy" takes its numbers from the player's character. For example,
            // CalculateOffence returning 5 shows offence "7-17".
            if (currentUnit.id.Equals("the_enemy")) {
                offenceValue.text = $"{(2+MonoSingleton<GamebookManager>.Instance.character.CalculateOffence()).ToString()}-{(12+MonoSingleton<GamebookManager>.Instance.character.CalculateOffence()).ToString()}";
                defenceValue.text = MonoSingleton<GamebookManager>.Instance.character.CalculateDefence().ToString();
            }else if (currentUnit.id.Equals("namagal_spirit") || currentUnit.id.Equals("the_living_rage")) {
                offenceValue.text = $"{enemyData.offence}*";
                defenceValue.text = enemyData.defence.ToString();
            }else {
                // Offence is shown as offence+2 to offence+12, so offence 4 gives "6-16".
                offenceValue.text = $"{(2+enemyData.offence).ToString()}-{(12+enemyData.offence).ToString()}";
                defenceValue.text = enemyData.defence.ToString();
            }
            staminaValue.text = enemyData.stamina.ToString();
            // A single number is shown unless min is below max: damage 3 to 3 gives "3", and 2 to
            // 5 gives "2-5".
            damageValue.text = enemyData.minDamage < enemyData.maxDamage ? $"{enemyData.minDamage.ToString()}-{enemyData.maxDamage.ToString()}" : enemyData.minDamage.ToString();
            if (currentUnit.id.Equals("namagal_spirit") || currentUnit.id.Equals("the_living_rage")) {
                damageValue.text += "*";
            }
            actionPointsValue.text = enemyData.actionPoints.ToString();
            // A range of 1 or less shows "Melee".
            rangeValue.text = enemyData.range>1 ? enemyData.range.ToString() : "Melee";
            descValue.text = enemyData.desc;
            if (currentUnit.id.Equals("namagal_spirit") || currentUnit.id.Equals("the_living_rage")) {
                descValue.text += $"\n";
                descValue.text += $"* Spirit Combat, stats are calculated differently.";
            }
            
            // The overview tab is switched on, without events, only for identified units.
            overviewTab.GetComponent<Toggle>().SetIsOnWithoutNotify(isIdentified);
        }
        public void OnOverViewTabClick () {
            MonoSingleton<SoundManager>.Instance.PlaySingle("Page 01");
            statsTab.GetComponent<Toggle>().SetIsOnWithoutNotify(false);
            // Uses the default isIdentified of true. This is safe because this tab is only active
            // for identified units.
            ToggleEnemyFigure(true);
            statsContainer.gameObject.SetActive(false);
            if (currentUnit != null) {
                enemyTitle.text = currentUnit.title;
            }
        }
        public void OnStatsTabClick () {
            MonoSingleton<SoundManager>.Instance.PlaySingle("Page 01");
            ToggleEnemyFigure(false);
            statsContainer.gameObject.SetActive(true);
            overviewTab.GetComponent<Toggle>().SetIsOnWithoutNotify(false);
            // The stats tab hides the figure and replaces the title with a fixed heading.
            enemyTitle.text = "Détails";
        }
        public void OnShowCurrentPlaythroughClick (bool value) {
            // Saves the preference to LocalStorage, then rebuilds the list for the area of the tab
            // that is currently on.
            LocalStorage.IsBestiaryCurrentPlaythroughVisible = value;
            RefreshView(GetActiveTab().WorldmapArea);
        }

        /// <summary>
        /// Both figures are first set to isVisible, so with no currentUnit they show or hide
        /// together. With a unit, exactly one is shown while visible: the RawImage for
        /// "the_living_rage" and "the_enemy", the Image for all others. Unidentified units are
        /// tinted black as a silhouette. Identified alternate figures get fixed tints, red for
        /// "the_living_rage" and grey for "the_enemy".
        /// </summary>
        public void ToggleEnemyFigure (bool isVisible, bool isIdentified = true) {
            enemyFigure.gameObject.SetActive(isVisible);
            enemyFigureAlt.gameObject.SetActive(isVisible);
            if (currentUnit == null) return;
            bool enemyFigureIsAlt = currentUnit.id.Equals("the_living_rage") || currentUnit.id.Equals("the_enemy");
            enemyFigure.gameObject.SetActive(!enemyFigureIsAlt && isVisible);
            enemyFigure.sprite = currentUnit.figure;
            enemyFigure.color = isIdentified ? Color.white : Color.black;
            enemyTitle.text = isIdentified ? currentUnit.title : "???";
            enemyFigureAlt.gameObject.SetActive(enemyFigureIsAlt && isVisible);
            enemyFigureAlt.color = isIdentified ? Color.white : Color.black;
            if (currentUnit.id.Equals("the_living_rage") && isIdentified) {
                enemyFigureAlt.color = new Color(0.8f,0f,0f);
            }
            if (currentUnit.id.Equals("the_enemy") && isIdentified) {
                enemyFigureAlt.color = new Color(0.33f,0.33f,0.33f);
            }
        }
        #endregion

        #region HELPERS
        /// <summary>
        /// Returns French display names; areas not listed return "N/A".
        /// </summary>
        private string GetAreaName (WorldmapArea area) {
            switch (area) {
                case WorldmapArea.IsleOfDruids:
                return "Île des druides";
                case WorldmapArea.Sokara:
                return "Sokara";
                case WorldmapArea.Golnir:
                return "Golnir";
                case WorldmapArea.TheGreatSteppes:
                return "Les Grandes Steppes";
                case WorldmapArea.Uttaku:
                return "Uttaku";
                case WorldmapArea.Akatsurai:
                return "Akatsurai";
                case WorldmapArea.VioletOcean:
                return "L'océan violet";
                case WorldmapArea.AnkonKonu:
                return "Ankon-Konu";
                case WorldmapArea.CastleOfLostSouls:
                return "Le Château des Âmes perdues";
                default:
                return "N/A";
            }
        }
        private BestiaryTabView GetActiveTab () {
            // Falls back to the first tab when no toggle is on. An empty tabs list makes this
            // indexer throw.
            BestiaryTabView result = tabs[0];
            foreach (BestiaryTabView tab in tabs) {
                if (tab.GetComponent<Toggle>().isOn) {
                    result = tab;
                    break;
                }
            }
            return result;
        }
        #endregion
    }
}
