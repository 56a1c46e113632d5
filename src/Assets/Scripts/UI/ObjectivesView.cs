/*
 * Objective summary panel that shows, for the player's current map location, how many quest and
 * exploration achievements are unlocked out of those that apply. RefreshView rebuilds it on Start,
 * on each achievement update and on each world map change, and, in demo builds only, on each quest
 * update. Outside the demo it titles the panel with the location's French name and counts
 * achievements from achievementsDB, filtered by type, DLC ownership, ironman mode and location.
 * The demo path replaces this with a three-quest goal and a tutorial goal.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LorroRa
{
    public class ObjectivesView : MonoBehaviour
    {
        // Reference in inspector to /Quests/QuestsDataBase.
        public AchievementList achievementsDB;

        // Text component that is aimed to read the current map name/location of player.
        public Text title;

        // QUEST TYPE
        [Header("Quests Achievement Objective")]
        public ObjectiveView objAchQuests;

        // CHARACTER TYPE
        [Header("Character Objective")]
        public ObjectiveView objAchCharacter;

        // EXPLORATION TYPE
        [Header("Exploration Objective")]
        public ObjectiveView objAchExploration;

        // BUTTON TYPE
        [Header("Button Objective")]
        public Button objBtn;

        GamebookManager gm;

        StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Read once in Awake, so IsValidAchievement does not see a later change of mode.
        /// </summary>
        bool isIronman;

        void Awake()
        {
            gm = GamebookManager.Instance;
            isIronman = gm.IsIronman();
        }

        void OnEnable()
        {
            StoryController.Instance.achievementsController.OnAchievementUpdated += OnAchievementUpdated;
            StoryController.Instance.OnWorldMapChanged += OnWorldMapChanged;

            // Quest updates only matter to the demo view; OnDisable checks IsDemo the same way, so
            // the handler is removed just as it was added.
            if (GamebookManager.Instance.IsDemo())
            {
                GamebookManager.Instance.OnQuestUpdated += OnQuestUpdated;
            }
        }

        void OnDisable()
        {
            StoryController.Instance.achievementsController.OnAchievementUpdated -= OnAchievementUpdated;
            StoryController.Instance.OnWorldMapChanged -= OnWorldMapChanged;

            if (GamebookManager.Instance.IsDemo())
            {
                GamebookManager.Instance.OnQuestUpdated -= OnQuestUpdated;
            }
        }

        void OnWorldMapChanged(string mapId)
        {
            RefreshView();
        }

        // Called when any quest is updated on the view.
        void OnQuestUpdated(string id)
        {
            RefreshView();
        }

        // Called when any achievement is updated on the view.
        void OnAchievementUpdated(Achievement ach)
        {
            RefreshView();
        }

        void RefreshQuestsViewDemo()
        {
            // The demo goal is fixed at three completed quests; the tick icon shows from 3 upward.
            int count = gm.GetCompleteQuestsAmount();

            // Refresh quest objective.
            objAchQuests.text.text = string.Format("[{0}/3] Complete 3 Quests", count);
            objAchQuests.SetIconVisible(count >= 3);
        }

        // Method called to refresh both objectives title and list items.
        void RefreshView()
        {
            if (gm.IsDemo())
            {
                RefreshViewDemo();
                return;
            }

            // Hide character objective.
            objAchCharacter.gameObject.SetActive(false);

            // Update objective name.
            title.text = $"{GetLocationNameByLocationID(GamebookManager.Instance.GetPlayerMapLocation())} Objectifs";

            // The character row ends up hidden twice: it was deactivated above, and
            // RefreshObjectiveView skips every Character achievement, leaving a total of 0, which
            // hides the row.
            RefreshObjectiveView(AchievementType.Character, objAchCharacter, "Objectifs de personnage atteints");
            RefreshObjectiveView(AchievementType.Quest, objAchQuests, "Objectifs de quête terminés");
            RefreshObjectiveView(AchievementType.Exploration, objAchExploration, "Objectifs d'exploration atteints");
        }

        /// <summary>
        /// Maps a location id to its French display name; ids not listed give "None". Static, so it
        /// needs no instance.
        /// </summary>
        public static string GetLocationNameByLocationID(string area)
        {
            string displayText = "None";

            switch (area)
            {
                case "isle_of_druids":
                    displayText = "L'île des druides";
                    break;
                case "sokara":
                    displayText = "Sokara";
                    break;
                case "golnir":
                    displayText = "Golnir";
                    break;
                case "great_steppes":
                    displayText = "Les Grandes Steppes";
                    break;
                case "uttaku":
                    displayText = "Uttaku";
                    break;
                case "akatsurai":
                    displayText = "Akatsurai";
                    break;
                case "violet_ocean":
                    displayText = "L'océan violet";
                    break;
                case "feathered_lands":
                    displayText = "Ankon-Konu";
                    break;
            }

            return displayText;
        }

        /// <summary>
        /// Maps an achievement area to the location id that GetPlayerMapLocation returns, the
        /// opposite direction from GetLocationNameByLocationID; areas not listed keep the initial
        /// value.
        /// </summary>
        private string GetLocationIDByAchievementArea(WorldmapArea area)
        {
            string displayText = "";

            switch (area)
            {
                case WorldmapArea.IsleOfDruids:
                    displayText = "isle_of_druids";
                    break;
                case WorldmapArea.Sokara:
                    displayText = "sokara";
                    break;
                case WorldmapArea.Golnir:
                    displayText = "golnir";
                    break;
                case WorldmapArea.TheGreatSteppes:
                    displayText = "great_steppes";
                    break;
                case WorldmapArea.Uttaku:
                    displayText = "uttaku";
                    break;
                case WorldmapArea.Akatsurai:
                    displayText = "akatsurai";
                    break;
                case WorldmapArea.VioletOcean:
                    displayText = "violet_ocean";
                    break;
                case WorldmapArea.AnkonKonu:
                    displayText = "feathered_lands";
                    break;
                default:
                    break;
            }

            return displayText;
        }

        /// <summary>
        /// Counts achievements of one type that pass every filter (total) and, among them, those
        /// unlocked in LocalStorage (current), then writes "[current/total] text". For example,
        /// with five valid quest achievements in sokara, three of them unlocked, and the player in
        /// sokara, the row reads [3/5] Objectifs de quête terminés with the icon hidden. The icon
        /// shows only when all are unlocked, and the row is hidden when none apply.
        /// </summary>
        private void RefreshObjectiveView(AchievementType type, ObjectiveView objView, string displayText)
        {
            int currentAmount = 0;
            int totalAmount = 0;

            // Loop on current achievements.
            foreach (Achievement ach in achievementsDB.achievements)
            {
                // In case the achievement is of a different type, continue;

                if (ach.type != type)
                {
                    continue;
                }

                if (!IsValidAchievement(ach))
                {
                    continue;
                }

                // Character achievements are not counted.
                if (ach.type == AchievementType.Character)
                {
                    continue;
                }
                else
                {
                    // Assess if the achievement location is equal to the player location.
                    bool isFeatheredDLC = GamebookManager.Instance.GetPlayerMapLocation() == this.GetLocationIDByAchievementArea(ach.location);

                    // An achievement counts when its area matches the player's location; while the
                    // player is in feathered_lands, violet_ocean achievements count as well.
                    bool isFeatheredDLCWithVioletOceanElements = GamebookManager.Instance.GetPlayerMapLocation() == "feathered_lands"
                        && this.GetLocationIDByAchievementArea(ach.location) == "violet_ocean";

                    // Skip, in case the achievement is not for this location.
                    if (!isFeatheredDLC && !isFeatheredDLCWithVioletOceanElements)
                    {
                        continue;
                    }
                }

                if (LocalStorage.IsAchievementUnlocked(ach.id))
                {
                    currentAmount++;
                }

                totalAmount++;
            }

            // The builder is a shared field, so it is cleared before each use.
            sb.Clear();
            sb.Append($"[{currentAmount}/{totalAmount}] {displayText}");

            objView.text.text = sb.ToString();
            objView.SetIconVisible(currentAmount == totalAmount);
            objView.gameObject.SetActive(totalAmount != 0);
        }

        /// <summary>
        /// Rejects achievements that need a DLC the player lacks, and Character achievements
        /// flagged as ironman when the current run is not ironman.
        /// </summary>
        private bool IsValidAchievement(Achievement achievement)
        {
            if (achievement.RequiresAkatsuraiDLC() && !gm.IsAkatsuraiDLC())
            {
                return false;
            }

            if (achievement.RequiresVioletOceanDLC() && !gm.IsVioletOceanDLC())
            {
                return false;
            }

            if (achievement.type == AchievementType.Character && !isIronman && achievement.isIronman)
            {
                return false;
            }

            return true;
        }

        private void RefreshViewDemo()
        {
            RefreshQuestsViewDemo();

            // The character row serves as the demo's tutorial goal and is ticked once the
            // tutorial_end knot has been read.
            var tutorialEnd = gm.IsKnotRead("tutorial_end");

            objAchCharacter.text.text = "Find a way off the Isle.";
            objAchCharacter.SetIconVisible(tutorialEnd);

            objAchExploration.gameObject.SetActive(false);
        }

        // Use this for initialization.
        void Start()
        {
            // Fills the panel once at start; after that, only the subscribed events refresh it.
            RefreshView();
        }

        // OnButtonClickHandlers.
        public void OnViewAllButtonClick()
        {
            // Opening the full list is handed to StoryController.
            StoryController.Instance.OnShowExtrasButtonClick();
        }
    }
}
