/*
 * Drives a two-tab extras dialogue: tab 0 lists achievements (objectives) and tab 1 lists tutorial
 * tips with a reset option. Awake builds both lists once by instantiating prefabs under the
 * content transforms. While building, it records each achievement category's total, its progress
 * Text and its achievement list in two dictionaries that share the same keys. Each Show re-reads
 * unlocked state from LocalStorage to refresh the entry visuals, the overall counter and every
 * category's progress text. SetTabActive keeps toggles, containers and the reset button in step.
 * Update maps joystick input to tip reset and scrolling while the view is visible and no modal is
 * open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
    public class ExtrasView : DialogueView
    {

        /// <summary>
        /// Indexed in parallel with tabContainers and scrollBars: index 0 is the objectives tab and
        /// index 1 is the tutorial log, as ShowObjectivesTab and ShowTutorialLogTab show.
        /// </summary>
        public Toggle[] tabs;
        public GameObject[] tabContainers;
        public CustomScrollbar[] scrollBars;

        /// <summary>
        /// Source of tutorial tips; each tip's title field is compared with a TipType to decide
        /// which section it goes under.
        /// </summary>
        public TutorialTipsList db;
        public GameObject tipTitlePrefab;
        public GameObject tipTextPrefab;
        public Transform tutorialContent;
        public Button resetTipsBtn;

        public AchievementList achievementsDb;
        public AchievementView achievementPrefab;
        public Transform achievementsContent;

        public Text progressionValue;
        /// <summary>
        /// Label prefab that needs at least two Text children: the first gets the category or
        /// location name and the second receives the progress message.
        /// </summary>
        public GameObject achCategoryLabel;

        /// <summary>
        /// Shared buffer for ConstructProgressionMsg; it is cleared on every call, so each message
        /// is built from scratch.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Keyed by category title or location display name, with the same keys as
        /// categoryAchievements. A repeated key overwrites the earlier entry, while the earlier
        /// label stays in the list.
        /// </summary>
        private Dictionary<string, CategoryProgression> categoryProgressions = new Dictionary<string, CategoryProgression>();
        private Dictionary<string, List<Achievement>> categoryAchievements = new Dictionary<string, List<Achievement>>();



        protected override void Awake()
        {
            base.Awake();
            // Selects the objectives tab before the content is built. Neither list is rebuilt
            // after Awake; only Show refreshes their state.
            SetTabActive(tabs[0]);
            InitTutorialView();
            InitAchievementsView();
        }
        
        protected override void Update()
        {
            base.Update();

            // Skips input while hidden or while a modal is up, so a button press cannot trigger a
            // reset behind an open dialog.
            if (!isVisible) return;
            if (ModalController.Instance.IsVisible()) return;

            // Reset takes priority over scrolling. The right stick scrolls on every frame it is
            // held, by 0.01 per frame in either direction.
            if (InputManager.GetButtonDown("JoystickX"))
            {
                OnResetTipsButtonClick();
            }
            else if(InputManager.GetAxis("VerticalRight") > 0)
            {
                OnScrollTopBtnClick();
            }
            else if(InputManager.GetAxis("VerticalRight") < 0)
            {
                OnScrollBotBtnClick();
            }

        }

        private void OnScrollTopBtnClick()
        {
            // If no tab toggle is on, GetActiveTab returns 2, and that value indexes scrollBars
            // directly.
            scrollBars[GetActiveTab()].OnScrollTopBtnClick(0.01f);
        }

        private void OnScrollBotBtnClick()
        {
            scrollBars[GetActiveTab()].OnScrollBotBtnClick(0.01f);
        }

        public override void Show()
        {
            base.Show();
            // Refreshes the counters before choosing and selecting the default UI element, so the
            // view opens with current unlock state.
            RefreshAchievementsView();
            SetDefaultSelectUI(GetDefaultUISelected());
            SelectUI();
        }

        private GameObject GetDefaultUISelected()
        {
            // Falls back to the first tab when the array slot at the active index holds no toggle.
            Toggle tab = tabs[GetActiveTab()];
            if (tab == null)
                tab = tabs[0];
            return tab.gameObject;
        }

        private void InitTutorialView()
        {
            // Clears earlier children first, so the content holds only the seven sections built
            // below, in this fixed order.
            TransformHelper.RemoveChildren(tutorialContent);

            //Character Creation
            GameObject titleObj = Instantiate(tipTitlePrefab, tutorialContent);
            Text title = titleObj.GetComponent<Text>();
            title.text = "Création du personnage";

            // Each section scans all tips and adds them in database order. A section with no
            // matching tips still shows its title, and a tip whose type matches none of the seven
            // sections is never shown.
            for (int i = 0; i < db.tips.Count; i++)
            {
                if (db.tips[i].title.Equals(TipType.Character_Creation))
                {
                    GameObject descObj = Instantiate(tipTextPrefab, tutorialContent);
                    Text desc = descObj.GetComponent<Text>();
                    desc.text = db.tips[i].Desc;
                }
            }

            //Exploration
            GameObject titleObj2 = Instantiate(tipTitlePrefab, tutorialContent);
            Text title2 = titleObj2.GetComponent<Text>();
            title2.text = "Exploration";

            for (int i = 0; i < db.tips.Count; i++)
            {
                if (db.tips[i].title.Equals(TipType.Exploration))
                {
                    GameObject descObj = Instantiate(tipTextPrefab, tutorialContent);
                    Text desc = descObj.GetComponent<Text>();
                    desc.text = db.tips[i].Desc;
                }
            }

            //Inventory
            GameObject titleObj3 = Instantiate(tipTitlePrefab, tutorialContent);
            Text title3 = titleObj3.GetComponent<Text>();
            title3.text = "Inventaire";

            for (int i = 0; i < db.tips.Count; i++)
            {
                if (db.tips[i].title.Equals(TipType.Inventory))
                {
                    GameObject descObj = Instantiate(tipTextPrefab, tutorialContent);
                    Text desc = descObj.GetComponent<Text>();
                    desc.text = db.tips[i].Desc;
                }
            }

            //Combat
            GameObject titleObj4 = Instantiate(tipTitlePrefab, tutorialContent);
            Text title4 = titleObj4.GetComponent<Text>();
            title4.text = "Combat";

            for (int i = 0; i < db.tips.Count; i++)
            {
                if (db.tips[i].title.Equals(TipType.Combat))
                {
                    GameObject descObj = Instantiate(tipTextPrefab, tutorialContent);
                    Text desc = descObj.GetComponent<Text>();
                    desc.text = db.tips[i].Desc;
                }
            }

            //Quests
            GameObject titleObj5 = Instantiate(tipTitlePrefab, tutorialContent);
            Text title5 = titleObj5.GetComponent<Text>();
            title5.text = "Quêtes";

            for (int i = 0; i < db.tips.Count; i++)
            {
                if (db.tips[i].title.Equals(TipType.Quest))
                {
                    GameObject descObj = Instantiate(tipTextPrefab, tutorialContent);
                    Text desc = descObj.GetComponent<Text>();
                    desc.text = db.tips[i].Desc;
                }
            }

            //Ability Checks
            GameObject titleObj6 = Instantiate(tipTitlePrefab, tutorialContent);
            Text title6 = titleObj6.GetComponent<Text>();
            title6.text = "Lancers de dés";

            for (int i = 0; i < db.tips.Count; i++)
            {
                if (db.tips[i].title.Equals(TipType.Ability_Checks))
                {
                    GameObject descObj = Instantiate(tipTextPrefab, tutorialContent);
                    Text desc = descObj.GetComponent<Text>();
                    desc.text = db.tips[i].Desc;
                }
            }

            //General
            GameObject titleObj7 = Instantiate(tipTitlePrefab, tutorialContent);
            Text title7 = titleObj7.GetComponent<Text>();
            title7.text = "Général";

            for (int i = 0; i < db.tips.Count; i++)
            {
                if (db.tips[i].title.Equals(TipType.General))
                {
                    GameObject descObj = Instantiate(tipTextPrefab, tutorialContent);
                    Text desc = descObj.GetComponent<Text>();
                    desc.text = db.tips[i].Desc;
                }
            }
        }

        private void InitAchievementsView()
        {
            // Builds the character section first, then one section per location, all appended
            // under the same content transform.
            TransformHelper.RemoveChildren(achievementsContent);

            // Character Achievements
            InitAchievementsOfType(AchievementType.Character, "Objectifs du personnage");
            
            // Location Achievements
            InitAchievementsGroupedByLocation();
        }

        /// <summary>
        /// Creates one labelled section holding every achievement of the given type that the owned
        /// DLCs allow. It stores the section's total, its progress Text and its item list under the
        /// title, so UpdateAllCategoryProgressions can later recount the unlocked entries.
        /// </summary>
        private void InitAchievementsOfType(AchievementType type, string title)
        {
            int total = 0;
            int unlocked = 0;
            List<Achievement> categoryItems = new List<Achievement>();
            GameObject catLabel = Instantiate(achCategoryLabel, achievementsContent);
            Text[] catTexts = catLabel.GetComponentsInChildren<Text>();
            catTexts[0].text = title + ":";
            // Keeps the label's second Text, which receives the progress message.
            var achievementText = catTexts[1];

            for (int i = 0; i < achievementsDb.achievements.Count; i++)
            {
                Achievement achievement = achievementsDb.achievements[i];
                
                // An achievement tied to a DLC the player lacks is left out of both the count and
                // the list.
                if(achievement.RequiresAkatsuraiDLC() && !MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC())
                    continue;

                if(achievement.RequiresVioletOceanDLC() && !MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC())
                    continue;

                if(achievement.RequiresCastleOfLostSoulsDLC() && !MonoSingleton<GamebookManager>.Instance.IsCastleOfLostSoulsDLC())
                    continue;

                if (achievement.type == type)
                {
                    total++;
                    categoryItems.Add(achievement);
                    if (LocalStorage.IsAchievementUnlocked(achievement.id))
                        unlocked++;
                    AchievementView view = Instantiate(achievementPrefab, achievementsContent);
                    view.Init(achievement);
                    view.RefreshCounter();
                }
            }

            // Total stays fixed from build time; later refreshes recount only the unlocked entries
            // against it.
            CategoryProgression progression = new CategoryProgression
            {
                ProgressText = achievementText,
                Total = total,
                Unlocked = unlocked
            };
            categoryProgressions[title] = progression;
            categoryAchievements[title] = categoryItems;
        }

        private void InitAchievementsGroupedByLocation()
        {
            // Enum values sorted by their underlying value, with None removed, give the order of
            // the location sections.
            var orderedLocations = Enum.GetValues(typeof(WorldmapArea))
                .Cast<WorldmapArea>()
                .Where(l => l != WorldmapArea.None)
                .OrderBy(l => l);

            foreach (WorldmapArea location in orderedLocations)
            {
                // Locations belonging to a DLC are skipped entirely, label included, unless that
                // DLC is owned.
                if (location == WorldmapArea.AnkonKonu || location == WorldmapArea.VioletOcean)
                {
                    if(!MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC())
                        continue;
                }
                if (location == WorldmapArea.Akatsurai)
                {
                    if(!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC())
                        continue;
                }
                if (location == WorldmapArea.CastleOfLostSouls)
                {
                    if(!MonoSingleton<GamebookManager>.Instance.IsCastleOfLostSoulsDLC())
                        continue;
                }
                
                int total = 0;
                int unlocked = 0;
                List<Achievement> categoryItems = new List<Achievement>();
                
                GameObject catLabel = Instantiate(achCategoryLabel, achievementsContent);
                // The first Text in the label holds the location name; the Text at index 1 holds
                // its progress.
                Text locTxt = catLabel.GetComponentInChildren<Text>();
                var achievementText = catLabel.GetComponentsInChildren<Text>()[1]; 
                // Walks achievement types in enum order, leaving out Character, which has its own
                // section, so entries are grouped by type within each location.
                foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
                {
                    if (type == AchievementType.Character)
                        continue;

                    int catCount = 0;
                    for (int i = 0; i < achievementsDb.achievements.Count; i++)
                    {
                        Achievement achievement = achievementsDb.achievements[i];
                        
                        // Selection here is by location and type only; DLC gating for these
                        // entries comes from the location checks above.
                        if (achievement.location != location || achievement.type != type)
                            continue;

                        total++;
                        catCount++;
                        categoryItems.Add(achievement);
                        if (LocalStorage.IsAchievementUnlocked(achievement.id))
                            unlocked++;

                        // Adds a type sub-heading just before the first matching entry, so types
                        // with no achievements at this location get no heading. For example, two
                        // Quest achievements and no others give one heading followed by two
                        // entries.
                        if (catCount == 1)
                        {
                            GameObject catLabel2 = Instantiate(achCategoryLabel, achievementsContent);
                            Text catTxt = catLabel2.GetComponentInChildren<Text>();
                            // The heading uses the enum member name as written.
                            catTxt.text = type.ToString() + " Objectifs :";
                        }
                            
                        AchievementView view = Instantiate(achievementPrefab, achievementsContent);
                        view.Init(achievement);
                        view.RefreshCounter();
                    }
                }

                // The location label is filled in only after its entries are built. The display
                // name is also the dictionary key, so two areas with the same name would share one
                // entry.
                string locationName = Achievement.GetLocationNameByAchievementArea(location);
                locTxt.text = locationName;
                
                CategoryProgression progression = new CategoryProgression
                {
                    ProgressText = achievementText,
                    Total = total,
                    Unlocked = unlocked
                };
                categoryProgressions[locationName] = progression;
                categoryAchievements[locationName] = categoryItems;
            }
        }

        /// <summary>
        /// Updates every instantiated entry's locked state and counter, then writes the overall
        /// unlocked/total message and each category's message.
        /// </summary>
        private void RefreshAchievementsView()
        {
            int count = 0;
            AchievementView[] achievementViews = achievementsContent.GetComponentsInChildren<AchievementView>();
            for (int i = 0; i < achievementViews.Length; i++)
            {
                // The result is used without a null check, so every view's achievement ID must
                // exist in achievementsDb.
                Achievement item = achievementsDb.FindItemByID(achievementViews[i].GetAchievementID());
                
                // These DLC checks repeat the ones used while building, so entries for unowned
                // DLCs are neither updated nor counted.
                if(item.RequiresAkatsuraiDLC() && !MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC())
                    continue;

                if(item.RequiresVioletOceanDLC() && !MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC())
                    continue;

                if(item.RequiresCastleOfLostSoulsDLC() && !MonoSingleton<GamebookManager>.Instance.IsCastleOfLostSoulsDLC())
                    continue;

                achievementViews[i].SetLocked(item);
                achievementViews[i].RefreshCounter();
                if (LocalStorage.IsAchievementUnlocked(item.id))
                {
                    count++;
                }
            }
            
            // The total is the full database count, not only the entries shown. For example, 40 in
            // the database with 10 unlocked gives the message "10/40 (…%)".
            int total = achievementsDb.GetCount();
            progressionValue.text = ConstructProgressionMsg(total, count);

            UpdateAllCategoryProgressions();
        }
        
        private void UpdateAllCategoryProgressions()
        {
            // Recounts unlocked achievements per key from categoryAchievements; both dictionaries
            // were filled with the same keys, so the lookup finds each one.
            foreach (var kvp in categoryProgressions)
            {
                string categoryName = kvp.Key;
                CategoryProgression progression = kvp.Value;
                int unlocked = 0;
                foreach (Achievement achievement in categoryAchievements[categoryName])
                {
                    if (LocalStorage.IsAchievementUnlocked(achievement.id))
                        unlocked++;
                }
                progression.ProgressText.text = ConstructProgressionMsg(progression.Total, unlocked);
                // Rebuilds the colour from its own RGB values with 255 as the alpha argument, so
                // only alpha is changed.
                progression.ProgressText.color = new Color(
                    progression.ProgressText.color.r,
                    progression.ProgressText.color.g,
                    progression.ProgressText.color.b,
                    255);
            }
        }

        /// <summary>
        /// Formats "unlocked/total (percent%)", with total passed first. For example, total 12 and
        /// count 3 give "3/12 (" followed by Utils.CalculatePercentage(12, 3) and "%)".
        /// </summary>
        private string ConstructProgressionMsg(int total, int achievementCount)
        {
            sb.Clear();
            sb.Append(achievementCount);
            sb.Append("/");
            sb.Append(total);
            sb.Append(" ");
            sb.Append("(");
            sb.AppendFormat(Utils.CalculatePercentage(total, achievementCount).ToString());
            sb.Append("%)");
            return sb.ToString();
        }

        public void OnTabButtonClick(GameObject clickedTab)
        {
            // Ignores the toggle turning off, so only the tab being switched on plays the click
            // sound and switches tabs.
            if (!clickedTab.GetComponent<Toggle>().isOn)
                return;

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            SetTabActive(clickedTab.GetComponent<Toggle>());
        }

        public void OnTabButtonSelect(GameObject clickedTab)
        {  
            // Focus moving onto a tab switches to it only with a joystick, and only when that
            // toggle is interactable.
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
                return;

            if (!clickedTab.GetComponent<Toggle>().interactable)
                return;

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            SetTabActive(clickedTab.GetComponent<Toggle>());
        }

        public void ShowTutorialLogTab()
        {
            SetTabActive(tabs[1]);
        }
        
        public void ShowObjectivesTab()
        {
            SetTabActive(tabs[0]);
        }

        public bool IsTutorialLogTabActive()
        {
            bool isActive = false;
            if (GetActiveTab() == 1)
            {
                isActive = true;
            }

            return isActive;
        }

        public bool IsObjectivesTabActive()
        {
            bool isActive = false;
            if (GetActiveTab() == 0)
            {
                isActive = true;
            }

            return isActive;
        }

        public int GetActiveTab()
        {
            // The first toggle that is on decides the result; 2 is returned when none is on.
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].isOn)
                    return i;
            }
            return 2;
        }

        public void OnResetTipsButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            string msg = "Attention ! Cela réinitialisera les <color=white>Astuces du didacticiel</color> et les affichera à nouveau dans le jeu. Êtes-vous sûr de vouloir réinitialiser ?";
            // Asks for confirmation first; only the accept callback starts the reset, and
            // declining does nothing.
            ModalController.Instance.Choice(msg, () => StartCoroutine(ResetTipsData()), null);
        }

        private IEnumerator ResetTipsData()
        {
            // Waits 0.25 s before showing the success modal. The tips data is deleted after that
            // modal has been requested.
            yield return new WaitForSeconds(0.25f);
            ModalController.Instance.Choice("<color=white>Conseils du tutoriel</color> Réinitialisation réussie.");
            LocalStorage.DeleteTipsData();
        }

        private void SetResetButtonActive(int index)
        {
            // With a joystick the button's visibility is left unchanged, because Update maps
            // JoystickX to the reset. Otherwise the button is shown only on tab 1.
            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
                return;

            resetTipsBtn.gameObject.SetActive(false);
            if (index == 1)
            {
                resetTipsBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Tabs are matched by GameObject. The chosen tab is set on and its container is shown at
        /// full alpha; every other tab is set off, hidden and given alpha 0. Without a joystick the
        /// active toggle is made non-interactable and the others interactable, so the current tab
        /// cannot be clicked again. A toggle that is not in the array leaves every tab off.
        /// </summary>
        private void SetTabActive(Toggle tab)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].gameObject.Equals(tab.gameObject))
                {
                    tabs[i].isOn = true;

                    if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
                        tabs[i].interactable = false;

                    tabContainers[i].gameObject.SetActive(true);
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 1;

                    SetResetButtonActive(i);
                }
                else
                {
                    tabs[i].isOn = false;

                    if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
                        tabs[i].interactable = true;

                    tabContainers[i].gameObject.SetActive(false);
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 0;
                }
            }
        }
    }
}
