/*
 * Turns the ink story into UI. RefreshView pulls every line from story.Continue, records it in a
 * RenderedContent, builds text, chest, check and image views, and then builds the choice buttons;
 * the flags that meta lines set decide how those choices look, so lines must be handled before
 * choices. RenderLine then reveals the views one after another through their PrintCompleted
 * events, and the last one starts the staggered fade-in of the choices. Picking a choice advances
 * the story and calls RefreshView again. A "Continuer." choice, or any hidden-choice continuation,
 * appends to the page instead of clearing it. Load stores saved content, which RefreshView replays
 * when the story is already waiting at its choices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ink.Runtime;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
    public class StoryView : DialogueView
    {
        /// <summary>
        /// Lines that change the inventory on the spot. AddRenderedContent leaves these out of
        /// renderedContent, so a replay after a load does not run them a second time. The match is
        /// exact against the trimmed line text.
        /// </summary>
        public static List<string> STORY_ACTIONS = new List<string> { ">>>LOSE_ITEM_AT_RANDOM", ">>>REMOVE_ITEM", ">>>STASH_EQUIPMENT", ">>>EMPTY_INVENTORY", ">>>EMPTY_BACKPACK" };

        /// <summary>
        /// The lines printed on the current page. Each "Continuer." step adds to this same object,
        /// because RefreshView only replaces it on a new page or when it is null.
        /// </summary>
        public RenderedContent renderedContent;
        /// <summary>
        /// Set by Load and used once: RefreshView moves it into renderedContent when the story
        /// cannot continue, then sets it back to null.
        /// </summary>
        private RenderedContent loadedContent;

        private float ChoiceGroupHeight {
            get {
                return choiceGroupContainer.GetComponent<RectTransform>().rect.height;
            }
        }
        private VerticalLayoutGroup ChoiceGroup {
            get {
                return choiceGroupContainer.GetComponent<VerticalLayoutGroup>();
            }
        }

        /// <summary>
        /// Parent of every line, chest, check and image view. RefreshUI empties it only on a new
        /// page.
        /// </summary>
        [SerializeField] private GameObject textContainer = null;
        [SerializeField] private GameObject choiceGroupContainer = null;
        [SerializeField] private GameObject cityContainer = null;
        [SerializeField] private StoryTextContainerView containerView = null;
        [SerializeField] private StoryTextView textPrefab = null;
        [SerializeField] private StoryMetaTextView metaTextPrefab = null;
        /// <summary>
        /// The number of lootSlots on this small chest is the limit above which PrepareContentView
        /// uses lootChestBigPrafab instead.
        /// </summary>
        [SerializeField] private StoryLootChestView lootChestPrafab = null;
        [SerializeField] private StoryLootChestView lootChestBigPrafab = null;
        [SerializeField] private ChoiceView choiceViewPrefab = null;
        [SerializeField] private StorySkillCheckView skillCheckPrefab = null;
        [SerializeField] private StoryLuckCheckView luckCheckPrefab = null;
        [SerializeField] private StoryImageView storyImagePrefab = null;

        public ScrollView scrollView;
        public TownViewList cityListDB;
        [HideInInspector] public TownView currentCity;
        public Image image;
        public Text title;

        /// <summary>
        /// Views under textContainer, in the order they were made. RenderLine reveals them by
        /// renderedIndex, GetRenderedContentHeight adds up their heights, and
        /// StoryHasLootChestWithArtefact searches them. The list is replaced only on a new page, so
        /// continued lines are added to the end.
        /// </summary>
        private List<GameObject> renderedText = new List<GameObject>();
        /// <summary>
        /// Choice buttons of the current step, in creation order. RefreshUI replaces the list after
        /// it has unsubscribed the old buttons.
        /// </summary>
        private List<ChoiceView> renderedChoices = new List<ChoiceView>();

        private Ink.Runtime.Story story;
        /// <summary>
        /// Index in renderedText of the view being revealed. After a reveal it rests on the last
        /// view, and a continue step adds one. Example: 3 views shown leaves it at 2; a continue
        /// that adds 2 views moves it to 3, so only views 3 and 4 are animated.
        /// </summary>
        private int renderedIndex;
        /// <summary>
        /// Total height of the page, measured just before a "Continuer." choice is applied.
        /// ScrollUpCoroutine passes it to scrollView.ScrollUp once the new lines exist.
        /// </summary>
        private float renderedContentHeight;

        /// <summary>
        /// Set by &gt;&gt;&gt;TELEPORT_LOCATION and used when a chosen choice's text contains
        /// "&gt;&gt;TELEPORT". The map id stays empty if the line had a single tag.
        /// </summary>
        private string teleportLocationID = "";
        private string teleportLocationMapID = "";
        public bool isTextAnimated = false;
        /// <summary>
        /// When true, RefreshView keeps the existing text and appends to it. SelectChoice sets it
        /// only for the exact text "Continuer.". SelectChoiceWithoutRefresh always sets it.
        /// UpdateStoryPath and Load clear it.
        /// </summary>
        private bool isContinueChoice = false;
        private bool isTeleportChoice = false;

        /// <summary>
        /// One-shot flags. Meta lines in PrepareContentView set them, and the step that builds the
        /// matching widget or choice layout clears them.
        /// </summary>
        private bool isMap = false;
        private bool isCity = false;
        private bool isSkill = false;
        private bool isLuck = false;
        private bool isCombat = false;
        private bool isLootChest = false;
        private bool isRiddle = false;
        private bool isImage = false;
        /// <summary>
        /// The hidden "&gt;&gt;&gt;DROP" choice that waits for the backpack's ItemDropped event. It
        /// is cleared on every refresh and when it is used, so one drop moves the story on only
        /// once.
        /// </summary>
        private Choice OnDropItemContinueChoice = null;
        /// <summary>
        /// Keeps a second InitJoystick coroutine from running while one is already waiting.
        /// </summary>
        private bool isSelecting = false;

        /// <summary>
        /// Market opened by &gt;&gt;&gt;MARKET choices. It keeps its last value across steps and is
        /// "slums" until a &gt;&gt;&gt;MARKET_LOCATION line sets it.
        /// </summary>
        private string marketLocationID = "slums";
        private string currentRiddleID = "default";

        private string imageID = "default";

        /// <summary>
        /// Reads the story here and again in Start. Whatever story GamebookManager holds once every
        /// Awake has run is the one this view uses.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            story = GamebookManager.Instance.story;
        }

        private void Start()
        {
            story = GamebookManager.Instance.story;
        }

        /// <summary>
        /// Paired with the unsubscribe in OnDisable, so at most one OnItemDropped handler is
        /// attached while the view is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            InventoryController.Instance.backpack.ItemDropped += OnItemDropped;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            InventoryController.Instance.backpack.ItemDropped -= OnItemDropped;
        }

        /// <summary>
        /// Joystick input is handled only while the view is visible and no stacked dialogue is on
        /// top. Each branch returns, so one action runs per frame. X reselects the default element
        /// and scrolls to the bottom; the right stick in either direction only reselects.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (!isVisible) {
                return;
            }
            if (UIController.IsStackedDialogueVisible()) {
                return;
            }
            if (InputManager.GetButtonDown("JoystickX")) {
                SetDefaultSelectUI(GetDefaultSelectUI());
                SelectUI();
                OnScrollDownTextClick();
                return;
                
            }
            if (InputManager.GetAxis("VerticalRight") > 0) {
                    
                SetDefaultSelectUI(GetDefaultSelectUI());
                SelectUI();
                return;
            }
            if (InputManager.GetAxis("VerticalRight") < 0) {
                    
                SetDefaultSelectUI(GetDefaultSelectUI());
                SelectUI();
                return;
            }

        }

        public override void OnCloseButtonClick()
        {
            base.OnCloseButtonClick();
            StoryController.Instance.Hint("hint_story_mode", 0.6f);
        }

        /// <summary>
        /// Clears the UI for a new step. A new page resets the index, the view list, the text
        /// children and the scroll content. A continue keeps the text and moves renderedIndex to
        /// the first view still to come. Choices and the city are always rebuilt.
        /// </summary>
        private void RefreshUI()
        {
            if (!isContinueChoice) {
                renderedIndex = 0;
                renderedText = new List<GameObject>();
                TransformHelper.RemoveChildren(textContainer.transform);
                scrollView.ResetContent();
            }
            else {
                renderedIndex++;
            }

            // Must run before renderedChoices is replaced and its children are removed: it walks
            // the old buttons to detach OnSelect and OnDeselect.
            UnsubscribeOnChoiceDeselection();
            renderedChoices = new List<ChoiceView>();
            OnDropItemContinueChoice = null;
            TransformHelper.RemoveChildren(choiceGroupContainer.transform);
            TransformHelper.RemoveChildren(cityContainer.transform);

        }

        /// <summary>
        /// Brings the UI up to the story's current state. It records and builds each new line,
        /// builds the choices, then starts the reveal, the scroll and the joystick setup. Callers
        /// advance the story first, with ChooseChoiceIndex or ChoosePathString, and set
        /// isContinueChoice to choose between appending and a new page.
        /// </summary>
        public void RefreshView()
        {
            if (!isContinueChoice || renderedContent == null) {
                renderedContent = new RenderedContent();
            }
            RefreshUI();

            try {
                // A story that cannot continue is already waiting at its choices, as it is right
                // after a load. ink gives no lines again, so they come from the loaded record.
                if (!story.canContinue) {
                    renderedContent = loadedContent;
                    loadedContent = null;
                    // With no loaded record, HandleStoryError puts a one-line error page in
                    // renderedContent, so the replay below shows that message.
                    if (renderedContent == null) {
                        HandleStoryError("Error! This shouldn't be empty!");
                        Debug.LogWarning("RenderedContent with PrintedLines is null! This shouldn't happen!");
                    }
                    HandlePreviouslyRenderedContent();
                }
                while (story.canContinue) {
                    string lineText = story.Continue();
                    lineText = lineText.Trim();
                    // Recording happens before building, so the saved record holds the line even
                    // if building its view throws and sends control to the catch.
                    AddRenderedContent(lineText, story.currentTags);
                    PrepareContentView(lineText, story.currentTags);

                }
                // Runs after every line has been handled, because the map, city, combat and riddle
                // flags set by meta lines decide which choice layout is built.
                PrepareChoicesView(story.currentChoices);
            }
            catch {
                HandleStoryError("Error! Critical error in loading the story state. Please, try to load another save after quitting the game first!");
                HandlePreviouslyRenderedContent();
            }

            // Only a new page fades in, from alpha 0 over 0.4 seconds. Continued lines appear
            // inside the page that is already showing.
            if (!isContinueChoice) {
                containerView.GetComponent<CanvasGroup>().alpha = 0f;
                containerView.FadeIn(0.4f);
            }
            RenderLine();
            ScrollUp();
            StartCoroutine(InitJoystick());
        }

        private void AddRenderedContent(string text, List<string> tags)
        {   
            if (STORY_ACTIONS.Contains(text)) {
                return;
            }
            renderedContent.printedLines.Add(new Line(text, tags));
        }

        /// <summary>
        /// Rebuilds views from recorded lines through the same PrepareContentView path. Meta lines
        /// rebuild their chests, checks and images and set their flags again. Story actions were
        /// never recorded, so they do not run again.
        /// </summary>
        private void HandlePreviouslyRenderedContent()
        {
            foreach (Line line in renderedContent.printedLines) {
                PrepareContentView(line.text, line.tags);
            }
        }

        // How PrepareContentView reads a story line (ink text, its tags after #).
        // A line of text becomes a StoryTextView. A line holding one of Constants.STORY_ICON_LABELS (">>ICON_STAMINA>>"...)
        // becomes a StoryMetaTextView showing that icon before the rest of the text.
        // A meta line is a marker alone on its line, with its arguments as the line's tags; it shows no text:
        //   >>>ITEM # sword # arrows5 ...       a loot chest with these items (a number at the end: the stack size),
        //   >>>ITEM # pyramid_stashed_equipment  or with the items stashed under that key (Constants.STASH_EQUIPMENT_TAGS)
        //   >>>COMBAT # encounter_id            a "COMBAT !" choice; the encounter's knot has .victory and .defeat stitches
        //   >>>SHOW_MAP                        the choices ("knot>>text") go onto the map, "Continuer d'avancer." shows it
        //   >>>CITY                            the town of the current knot (TownViewList) in place of the choices
        //   >>>SKILL_CHECK [# stats: Label]    a dice roll against ink stats_label (set by the tag if given), difficulty
        //                                      and bonus; ink "check" gets the result
        //   >>>LUCK_CHECK                      a dice roll; ink "score" gets the result
        //   >>>RIDDLE # riddle_var             an answer box in place of the choices; the ink string variable riddle_var
        //                                      holds the accepted answers ("time,the time"); ink "check" gets whether
        //                                      the answer was right
        //        SKILL_CHECK, LUCK_CHECK and RIDDLE go on through the hidden choice ">>>ROLL"
        //   >>>DROP                            the story goes on through the hidden choice ">>>DROP" once an item is dropped
        //        SKILL_CHECK, LUCK_CHECK, RIDDLE and DROP look for their hidden choice, so each must be the last line before
        //        the choices; one whose hidden choice is gone (as on a load after it was done) is left out
        //   >>>TELEPORT_LOCATION # location_id [# map_id]   where a choice marked >>>TELEPORT takes the player
        //   >>>MARKET_LOCATION # knot_id        the market a choice marked >>>MARKET opens (Resources CSVs/market_<knot_id>)
        //   >>>IMAGE # image_id                 the picture Resources/Images/<image_id>
        //   >>>ACHIEVEMENT # ACH_ID ...         unlocks the achievements
        //   >>>HIDE                             nothing is shown
        // These are kept in the RenderedContent and replayed on a load. The story actions (STORY_ACTIONS) are not kept,
        // so they act only once, when the story reaches them:
        //   >>>REMOVE_ITEM # item_id ...        takes one of each item (backpack, equipment, flask or bag)
        //   >>>LOSE_ITEM_AT_RANDOM             takes an item at random
        //   >>>STASH_EQUIPMENT # key [# backpack] [# money]   stashes the equipment (and backpack, money) in ink key_stashed_*
        //   >>>EMPTY_INVENTORY                 takes everything carried
        //   >>>EMPTY_BACKPACK                  takes the backpack's items
        private void PrepareContentView(string text, List<string> tags)
        {
            // Empty lines are skipped. Lines without ">>>" are plain text, and that includes icon
            // lines, which use only two ">" characters.
            if (string.IsNullOrEmpty(text)) {
                return;
            }
            if (tags == null) {
                tags = new List<string>();
            }
            if (!text.StartsWith(">>>")) {
                CreateTextView(text);
                return;
            }

            GamebookManager gm = GamebookManager.Instance;
            // Some cases only set a flag, and the widget is built after the switch; the others act
            // on GamebookManager right away. Unknown markers are logged and show nothing.
            switch (text) {
                case ">>>ITEM":
                    isLootChest = true;
                    break;
                case ">>>COMBAT":
                    // Without a tag, EncounterID keeps whatever value it already had.
                    if (tags.Count > 0) {
                        gm.EncounterID = tags[0];
                    }
                    isCombat = true;
                    break;
                case ">>>SHOW_MAP":
                    isMap = true;
                    break;
                case ">>>CITY":
                    isCity = true;
                    break;
                case ">>>SKILL_CHECK":
                    // Example: the tag "stats: Strength" writes "Strength" to stats_label. A first
                    // tag without that prefix leaves stats_label unchanged.
                    if (tags.Count > 0 && tags[0].StartsWith("stats: ")) {
                        gm.SetValue("stats_label", GetStatLabelFromTags(tags));
                    }
                    isSkill = true;
                    break;
                case ">>>LUCK_CHECK":
                    isLuck = true;
                    break;
                case ">>>RIDDLE":
                    currentRiddleID = tags.Count > 0 ? tags[0] : "default";
                    // The riddle button is built only while its hidden ">>>ROLL" choice exists. On
                    // a replay after the riddle was answered, that choice is gone and nothing is
                    // shown.
                    isRiddle = GetChoiceByText(">>>ROLL") != null;
                    break;
                case ">>>DROP":
                    // Stores null when ">>>DROP" is not among the current choices, so a later drop
                    // does nothing.
                    OnDropItemContinueChoice = GetChoiceByText(">>>DROP");
                    break;
                case ">>>TELEPORT_LOCATION":
                    if (tags.Count > 0) {
                        teleportLocationID = tags[0];
                        teleportLocationMapID = tags.Count > 1 ? tags[1] : "";
                    }
                    break;
                case ">>>MARKET_LOCATION":
                    if (tags.Count > 0) {
                        marketLocationID = tags[0];
                    }
                    break;
                case ">>>IMAGE":
                    if (tags.Count > 0) {
                        imageID = tags[0];
                    }
                    isImage = true;
                    break;
                case ">>>ACHIEVEMENT":
                    foreach (string achievementID in tags) {
                        gm.AddAch(achievementID);
                    }
                    break;
                case ">>>HIDE":
                    break;
                case ">>>REMOVE_ITEM":
                    foreach (string itemID in tags) {
                        gm.RemoveItem(itemID);
                    }
                    // Runs once after all listed items are removed, and only then are quests
                    // checked against the new inventory.
                    gm.CheckForFailedQuests();
                    break;
                case ">>>LOSE_ITEM_AT_RANDOM":
                    gm.LoseItem();
                    break;
                case ">>>STASH_EQUIPMENT":
                    StashInventory(tags);
                    break;
                case ">>>EMPTY_INVENTORY":
                    gm.EmptyInventory();
                    break;
                case ">>>EMPTY_BACKPACK":
                    gm.EmptyBackpack();
                    break;
                default:
                    Debug.LogWarning("Unknown story meta line: " + text);
                    break;
            }

            if (isLootChest) {
                isLootChest = false;
                List<string> itemIDs = GetItemIDsFromTags(tags);
                // Example: if the small chest had 4 slots, 5 item ids would use the big chest and
                // 4 would use the small one.
                StoryLootChestView chestPrefab = itemIDs.Count > lootChestPrafab.lootSlots.Length ? lootChestBigPrafab : lootChestPrafab;
                StoryLootChestView chest = Instantiate(chestPrefab, textContainer.transform);
                chest.Init(itemIDs);
                chest.RefreshView();
                renderedText.Add(chest.gameObject);
            }

            // The check view is built only when the hidden ">>>ROLL" choice is present. The check
            // later continues the story through that choice.
            if (isSkill) {
                isSkill = false;
                Choice rollChoice = GetChoiceByText(">>>ROLL");
                if (rollChoice != null) {
                    StorySkillCheckView skillCheck = Instantiate(skillCheckPrefab, textContainer.transform);
                    renderedText.Add(skillCheck.gameObject);
                    skillCheck.Init(rollChoice, rollChoice);
                }
            }

            if (isLuck) {
                isLuck = false;
                Choice rollChoice = GetChoiceByText(">>>ROLL");
                if (rollChoice != null) {
                    StoryLuckCheckView luckCheck = Instantiate(luckCheckPrefab, textContainer.transform);
                    renderedText.Add(luckCheck.gameObject);
                    luckCheck.Init(rollChoice);
                }
            }

            if (isImage) {
                isImage = false;
                StoryImageView storyImage = Instantiate(storyImagePrefab, textContainer.transform);
                storyImage.Init(imageID);
                renderedText.Add(storyImage.gameObject);
            }
        }

        /// <summary>
        /// Builds a text view. A line containing an icon label uses metaTextPrefab and has the
        /// label removed. Example: "&gt;&gt;ICON_STAMINA&gt;&gt; You rest." shows the icon with
        /// "You rest.". Plain lines get an empty icon.
        /// </summary>
        private void CreateTextView(string text)
        {
            StoryTextView prefab = textPrefab;
            string icon = GetTextIcon(text);
            if (!icon.Equals("")) {
                prefab = metaTextPrefab;
                text = text.Replace(icon, "").Trim();
            }
            StoryTextView instance = Instantiate(prefab, textContainer.transform);
            instance.SetIcon(icon);
            instance.Text.text = UpdateTextForJoystick(text);
            renderedText.Add(instance.gameObject);
        }

        /// <summary>
        /// Returns the first current choice whose trimmed text equals text exactly, or null if none
        /// matches.
        /// </summary>
        private Choice GetChoiceByText(string text)
        {
            foreach (Choice choice in story.currentChoices) {
                if (choice.text.Trim().Equals(text)) {
                    return choice;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the whole page record with one message line. Its null tags are turned into an
        /// empty list by PrepareContentView.
        /// </summary>
        private void HandleStoryError(string errorMessage)
        {
            renderedContent = new RenderedContent();
            var errorLine = new Line(errorMessage, null);
            renderedContent.printedLines.Add(errorLine);
        }

        /// <summary>
        /// Waits 0.5 seconds before selecting a button, longer than the default delay used after a
        /// refresh.
        /// </summary>
        public override void Show()
        {
            base.Show();
            RefreshTitleView();
            RefreshChoiceContainerSpacing();
            StartCoroutine(InitJoystick(0.5f));
        }

        /// <summary>
        /// Uses tighter spacing of 10 between choices for fonts above large, and 15 otherwise.
        /// </summary>
        private void RefreshChoiceContainerSpacing()
        {
            if (SettingsManager.Instance.IsFontAboveLarge()) {
                ChoiceGroup.spacing = 10;
            }
            else {
                ChoiceGroup.spacing = 15;
            }
        }

        private void RefreshTitleView()
        {
            title.text = GamebookManager.Instance.GetLocationLabel(GamebookManager.Instance.GetPlayerMapLocation()).ToUpper();
        }

        /// <summary>
        /// Rewrites mouse wording only when a joystick is active. "Right click" is handled first,
        /// so "Right click on the item" becomes "Use on the item" and the "click on" rule no longer
        /// matches.
        /// </summary>
        public string UpdateTextForJoystick(string text)
        {
            if (!SettingsManager.Instance.IsJoystickActive()) {
                return text;
            }
            if (text.Contains("Right click")) {
                text = text.Replace("Right click", "Use");
            }
                    
            if (text.Contains("click on")) {
                text = text.Replace("click on", "select");
            }
            return text;
        }

        public string UpdateTextForNintendoSwitch(string text)
        {
            return text;
        }

        /// <summary>
        /// Builds stash targets from the key in the first tag. Example: tags ["pyramid", "money"]
        /// give "pyramid_stashed_equipment", an empty backpack name, "pyramid_stashed_money" and
        /// ShouldKeepKeys true. With no tags nothing happens.
        /// </summary>
        public void StashInventory(List<string> tags){
            if(tags.Count == 0){
                return;
            }
            string key = tags[0];
            StashParameters stashParameters = new StashParameters{
                Equipment = key + "_stashed_equipment",
                Backpack = tags.Contains("backpack") ? key + "_stashed_backpack" : ""
                , Money = tags.Contains("money") ? key + "_stashed_money" : ""
                , ShouldKeepKeys = key.Contains("pyramid")
                , ShouldKeepSpiritItems = key.Contains("elaz_carnaquen") || key.Contains("chimera"),
            };
            GamebookManager.Instance.StashInventory(stashParameters);
        }

        /// <summary>
        /// If the first tag is a stash key, the item ids are read from the ink variable of that
        /// name. Otherwise the tags list itself is returned as the item list.
        /// </summary>
        public List<string> GetItemIDsFromTags(List<string> tags)
        {
            List<string> items = new List<string>();
            items = tags;
            if (tags.Count > 0) {
                if (Constants.STASH_EQUIPMENT_TAGS.Contains(tags[0])) {
                    string tagName = tags[0];
                    items = TextHelper.StringToList((string)GamebookManager.Instance.GetValue(tagName)); 
                }
            }
            return items;
        }

        /// <summary>
        /// Writes the check result into the story and continues through the hidden choice,
        /// appending to the current page.
        /// </summary>
        public void OnCompletedSkillCheck(bool success, Choice choice)
        {
            GamebookManager.Instance.SetStoryAbilityCheckValue(success);
            SelectChoiceWithoutRefresh(choice);
        }

        /// <summary>
        /// The field is cleared before the choice is applied, so another drop event during the
        /// refresh cannot apply it a second time.
        /// </summary>
        public void OnItemDropped()
        {
            if (OnDropItemContinueChoice != null) {
                Choice choice = OnDropItemContinueChoice;
                OnDropItemContinueChoice = null;
                SelectChoiceWithoutRefresh(choice);
            }
        }

        /// <summary>
        /// Writes the rolled score into the story, then continues through the hidden choice in the
        /// same way as a skill check.
        /// </summary>
        public void OnCompleteLuckCheck(int score, Choice choice)
        {
            GamebookManager.Instance.SetStoryLuckCheckValue(score);
            SelectChoiceWithoutRefresh(choice);
        }

        private string GetStatLabelFromTags(List<string> tags)
        {
            return tags[0].Replace("stats: ", "");
        }

        /// <summary>
        /// Returns the first label, in STORY_ICON_LABELS order, that appears anywhere in the text,
        /// or an empty string when none appears.
        /// </summary>
        private string GetTextIcon(string text)
        {
            foreach (string label in Constants.STORY_ICON_LABELS) {
                if (text.Contains(label)) {
                    return label;
                }
            }
            
            return "";
        }

        /// <summary>
        /// Only continued pages scroll. After 0.1 seconds, ForceUpdateCanvases makes the new views'
        /// layout valid before the scroll distance is applied.
        /// </summary>
        private void ScrollUp()
        {
            if (!isContinueChoice) {
                return;
            }
            StartCoroutine(ScrollUpCoroutine());
        }

        private IEnumerator ScrollUpCoroutine()
        {
            yield return new WaitForSeconds(0.1f);
            Canvas.ForceUpdateCanvases();
            scrollView.ScrollUp(renderedContentHeight);
        }

        /// <summary>
        /// Adds up the rect heights of all rendered views. If a view has no RectTransform, it logs
        /// and returns the sum reached so far.
        /// </summary>
        private float GetRenderedContentHeight()
        {
            float height = 0f;
            try {
                for (int i = 0; i < renderedText.Count; i++) {
                    height += renderedText[i].GetComponent<RectTransform>().rect.height;
                }
                return height;
            }
            catch {
                Debug.LogWarning("RectTrasform was missing from a Story Text component!");
                return height;
            }
        }

        /// <summary>
        /// Chooses one layout for the choices, checked in order: map, city, combat, riddle, regular
        /// choices, then end of story. Each consumed flag is cleared, and the method returns after
        /// the first one that is set. The picture is shown by default and hidden for a city or for
        /// six or more choices.
        /// </summary>
        private void PrepareChoicesView(List<Choice> currentChoices)
        {
            image.gameObject.SetActive(true);
            if (isMap) {
                isMap = false;
                StoryController.Instance.SetMapChoicesActive(currentChoices);
                var choice = CreateChoiceView("Continuer d'avancer.");
                choice.button.onClick.AddListener(() => {
                    Hide();
                    SoundManager.Instance.PlayBtnClick();
                    StoryController.Instance.FocusOnMap();
                });
                return;
            }
            
            if (isCity) {
                image.gameObject.SetActive(false);
                // The town is looked up by the current knot. Its ".leave" stitch supplies the
                // choices handed to the map.
                TownView instance = cityListDB.FindItemByID(GamebookManager.Instance.GetCurrentKnot());
                if (instance == null) {
                    Debug.LogError("Trying to instantiate a city but a city with id:" + GamebookManager.Instance.GetCurrentKnot() + " was not found!");
                }
                if (instance.isTutorial) {
                    StoryController.Instance.Hint("hint_towns", 1);
                }
                currentCity = Instantiate(instance, cityContainer.transform);
                isCity = false;
                StoryController.Instance.SetMapChoicesActive(GamebookManager.Instance.GetChoicesAtKnotPath(currentCity.townKnot + ".leave"));
                return;
            }
            
            if (isCombat) {
                isCombat = false;
                ChoiceView choiceView = CreateChoiceView("COMBAT !");
                StoryController.Instance.Hint("hint_inventory_equipment", 0.6f);
                choiceView.button.onClick.AddListener(() => {
                    StoryController.Instance.OnLoadCombatButtonClick();
                });
                return;
                
            }

            // The riddle answer is sent to StoryController with currentRiddleID, not through a
            // choice button here.
            if (isRiddle) {
                isRiddle = false;
                ChoiceView choiceView = CreateChoiceView("Cliquez pour saisir votre réponse.");
                choiceView.button.onClick.AddListener(() => {
                    StoryController.Instance.OnInputRiddleClick(currentRiddleID);
                });
                return;
            }

            if (currentChoices.Count > 0) {
                if (currentChoices.Count >= 6) {
                    image.gameObject.SetActive(false);
                }
                for (int i = 0; i < currentChoices.Count; i++) {
                    
                    // Hidden continuation choices get no button. Check views and the drop handler
                    // apply them instead.
                    if (currentChoices[i].text.Trim().Equals(">>>ROLL")
                    || currentChoices[i].text.Trim().Equals(">>>DROP")) {
                        continue;
                    }
                    // Choices marked STASH, MARKET or ENCHANT have the marker removed and open a
                    // screen when clicked. They do not advance the story.
                    if (currentChoices[i].text.Contains(">>>STASH")) {
                        string text = currentChoices[i].text.Trim().Replace(">>>STASH", "");
                        ChoiceView choiceView = CreateChoiceView(text);
                        choiceView.button.onClick.AddListener(() => {
                            StoryController.Instance.OnShowStashButtonClick();
                        });
                        continue;
                    }

                    if (currentChoices[i].text.Contains(">>>MARKET")) {
                        string text = currentChoices[i].text.Trim().Replace(">>>MARKET", "");
                        ChoiceView choiceView = CreateChoiceView(text);
                        choiceView.button.onClick.AddListener(() => {
                            StoryController.Instance.OnMarketButtonClick(marketLocationID);
                        });
                        continue;
                    }

                    if (currentChoices[i].text.Contains(">>>ENCHANT")) {
                        string text = currentChoices[i].text.Trim().Replace(">>>ENCHANT", "");
                        ChoiceView choiceView = CreateChoiceView(text);
                        choiceView.button.onClick.AddListener(() => {
                            StoryController.Instance.OnShowForgeButtonClick();
                        });
                        continue;
                    }

                    // A loop-local copy, so each listener captures its own choice rather than a
                    // shared loop index.
                    Choice choice = currentChoices[i];
                    ChoiceView view = CreateChoiceView(choice.text.Trim());
                    view.button.onClick.AddListener(() => {
                        OnClickChoiceButton(choice);
                    });
                }
                return;
            }

            // With no choices left the story has ended. A demo adds its buttons first, then every
            // build gets the new-game button.
            if (GamebookManager.Instance.IsDemo()) {
                ConstructDemoChoices();
            }

            var goToStartChoiceView = CreateChoiceView("Commencer une nouvelle partie.");
            goToStartChoiceView.button.onClick.AddListener(() => {
                SoundManager.Instance.PlayBtnClick();
                RestartGame();
            });
        }

        private void ConstructDemoChoices()
        {
            ConstructWishlistChoice();
            ConstructContinueToExploreChoice();
        }

        /// <summary>
        /// While sailing, the button jumps the story to a voyage path. Otherwise it triggers the
        /// trading post map choice and moves the map location there.
        /// </summary>
        private void ConstructContinueToExploreChoice()
        {
            var continueChoiceView = CreateChoiceView("Continuez à explorer.");
            continueChoiceView.button.onClick.AddListener(() => {
                SoundManager.Instance.PlayBtnClick();
                if (GamebookManager.Instance.IsSailing()) {
                    UpdateStoryPath("coastal_scorpion_bight.uneventful_voyage");
                    return;
                }
                StoryController.Instance.OnMapChoiceTriggered("isle_of_druids_trading_post");
                StoryController.Instance.ChangeMapLocation("isle_of_druids_trading_post", "isle_of_druids");
            });
        }

        /// <summary>
        /// Opens the store page held in url through Application.OpenURL.
        /// </summary>
        private void ConstructWishlistChoice()
        {
            string label = "Wishlist on Steam.";
            string url = "https://store.steampowered.com/app/1299620/LorroRa/";
            
            var choiceView = CreateChoiceView(label);
            choiceView.button.onClick.AddListener(() => {
                SoundManager.Instance.PlayBtnClick();
                Application.OpenURL(url);
                Debug.Log("Opening Store page...");
            });
        }

        private void ConstructNintendoEshopChoice()
        {
            string label = "Wish List on Nintendo eShop.";
            var choiceView = CreateChoiceView(label);
            choiceView.button.onClick.AddListener(() => {
                SoundManager.Instance.PlayBtnClick();
                Debug.Log("Opening Nintendo eShop page...");
            });
        }

        /// <summary>
        /// Answers from the first loot chest found in renderedText. Later chests are not checked.
        /// </summary>
        public bool StoryHasLootChestWithArtefact()
        {
            foreach (GameObject go in renderedText) {
                StoryLootChestView storyLootChestView = go.GetComponent<StoryLootChestView>();
                if (storyLootChestView != null) {
                    return storyLootChestView.HasArtefactItem();
                }
            }
            return false;
        }

        private bool IsInTown()
        {
            if (cityContainer.transform.childCount > 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reveals renderedText[renderedIndex]. Each view needs a CanvasGroup and a StoryTextView
        /// on itself or a child. PrintCompleted chains to the next view, and on the last view it
        /// also starts the choice fade-in and ends the typing state. With no new view to reveal,
        /// nothing starts here.
        /// </summary>
        private void RenderLine()
        {
            if (renderedIndex >= renderedText.Count) {
                return;
            }
            isTextAnimated = true;
            renderedText[renderedIndex].GetComponent<CanvasGroup>().alpha = 0;
            renderedText[renderedIndex].GetComponentInChildren<StoryTextView>().PrintCompleted.AddListener(OnLineRenderComplete);
            if (renderedIndex == renderedText.Count - 1) {
                renderedText[renderedIndex].GetComponentInChildren<StoryTextView>().PrintCompleted.AddListener(OnLastLineRenderComplete);
                renderedText[renderedIndex].GetComponentInChildren<StoryTextView>().PrintCompleted.AddListener(OnTextTyperEnded);
            }
            renderedText[renderedIndex].GetComponentInChildren<StoryTextView>().Skip();
        }

        /// <summary>
        /// Stops at the last view. That view's extra listeners take over from there.
        /// </summary>
        private void OnLineRenderComplete()
        {
            if (renderedIndex >= renderedText.Count - 1) {
                return;
            }
            renderedIndex++;
            RenderLine();
        }

        private void OnLastLineRenderComplete()
        {
            StartCoroutine(RenderChoices());

        }

        private void OnTextTyperEnded()
        {
            isTextAnimated = false;
            scrollView.ManageScrollToBotBtn(true);
        }

        /// <summary>
        /// Fades in the choice buttons one by one. Example: with 3 buttons the fades start about
        /// 0.1, 0.3 and 0.5 seconds after the last line, each lasting 0.3 seconds.
        /// </summary>
        private IEnumerator RenderChoices()
        {
            yield return new WaitForSeconds(0.1f);
            if (renderedChoices == null) {
                yield break;
            }
            foreach (ChoiceView choiceView in renderedChoices) {
                if(choiceView == null) {
                    continue;
                }
                var choice = choiceView.GetComponent<ChoiceView>();
                if (choice != null) {
                    choiceView.GetComponent<ChoiceView>().FadeIn(0.3f);
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }

        /// <summary>
        /// Builds a button from a choice's text. "&lt;0&gt;" makes the button non-interactable,
        /// while "&lt;1&gt;" and "&gt;&gt;&gt;TELEPORT" are only removed. Example: "&lt;0&gt;Climp"
        /// shows "Climp" greyed out. SetParent with false keeps the prefab's local layout values.
        /// </summary>
        private ChoiceView CreateChoiceView(string text)
        {
            bool interactible = false;
            if (text.Contains("<0>")) {
                interactible = true;
            }
            text = text.Replace("<0>", "");
            text = text.Replace("<1>", "");
            text = text.Replace(">>>TELEPORT", "");
            ChoiceView instance = Instantiate(choiceViewPrefab);
            instance.transform.SetParent(choiceGroupContainer.transform, false);
            instance.choiceText.text = text;
            instance.GetComponent<Button>().interactable =! interactible;
            renderedChoices.Add(instance);
            return instance;
        }

        /// <summary>
        /// If a chest on the page still holds an artefact, a confirmation modal appears, and only
        /// accepting checks quests and applies the choice.
        /// </summary>
        private void OnClickChoiceButton(Choice choice)
        {
            SoundManager.Instance.PlayBtnClick();
            if (StoryHasLootChestWithArtefact()) {
                ModalController.Instance.Choice("Vous êtes sur le point de laisser derrière vous un artefact rare. Êtes-vous sûr de vouloir continuer ?", () => {
                    GamebookManager.Instance.CheckForFailedQuests();
                    SelectChoice(choice);
                }, null);
                return;
            }
            SelectChoice(choice);
        }

        /// <summary>
        /// Ignored while either scroll tween is running. Otherwise it applies the choice to ink
        /// first. The choice's text still carries its markers, which decide between a continue, a
        /// teleport or a new page.
        /// </summary>
        private void SelectChoice(Choice choice)
        {
            /*Can't select multiple choices at once*/
            if (scrollView.tween.tweening) {
                return;
            }
            /*Can't perform choices while scrolling from bottom btn*/
            if (scrollView.scrollToBottomTween.tweening) {
                return;
            }
            story.ChooseChoiceIndex(choice.index);
            isContinueChoice = false;
            isTeleportChoice = false;

            if (choice.text.Trim().Equals("Continuer.")) {
                // Measured before RefreshView adds the new views, so ScrollUp moves past exactly
                // the earlier page.
                renderedContentHeight = GetRenderedContentHeight();
                isContinueChoice = true;
            }
            // Also matches ">>>TELEPORT", because that marker contains ">>TELEPORT".
            if (choice.text.Trim().Contains(">>TELEPORT")) {
                isTeleportChoice = true;
            }
            StopCoroutine("RenderChoices");
            StoryController.Instance.SetMapChoicesActive(new List<Choice>{choice});

            // Looted slots are kept across a continue on the same page and cleared on any new
            // page.
            if (!isContinueChoice) {
                GamebookManager.Instance.ClearLootedSlots();
            }

            if (isTeleportChoice) {
                StoryController.Instance.ChangeMapLocation(teleportLocationID, teleportLocationMapID);
            }
            
            /*game state*/
            GamebookManager.Instance.SetValue("item_loot_counter", -1);
            GamebookManager.Instance.ClearIsWounded();
            // The loot counter and wounded state are reset before the new content is processed, so
            // lines in the new step start from these values.
            RefreshView();

        }

        /// <summary>
        /// Used by check views and drops to follow a hidden choice. It always appends, and it skips
        /// the tween guards and loot clearing that SelectChoice applies.
        /// </summary>
        public void SelectChoiceWithoutRefresh(Choice choice)
        {
            story.ChooseChoiceIndex(choice.index);
            StopCoroutine("RenderChoices");
            isContinueChoice = true;
            RefreshView();

        }

        /// <summary>
        /// Jumps ink to a "knot.stitch" path and always starts a new page with cleared loot slots.
        /// </summary>
        public void UpdateStoryPath(string path)
        {
            GamebookManager.Instance.ClearLootedSlots();
            story.ChoosePathString(path);
            StopCoroutine("RenderChoices");
            isContinueChoice = false;
            RefreshView();
        }

        public void OnScrollDownTextClick()
        {
            SoundManager.Instance.PlayBtnClick();
            scrollView.ScrollToBottom(0.8f);
        }

        /// <summary>
        /// An ironman game is saved before returning to the main screen.
        /// </summary>
        private void RestartGame()
        {
            if (GamebookManager.Instance.IsIronman()) {
                StoryController.Instance.SaveIronmanGame();
            }
            StoryController.Instance.OnMainScreenButtonClick();
        }

        /// <summary>
        /// Prefers the last selected element over the default. Nothing is selected while a stacked
        /// dialogue is on top.
        /// </summary>
        protected override void SelectUI()
        {
            if (UIController.IsStackedDialogueVisible()) {
                return;
            }
            SetSelectedUI(lastSelected ?? defaultSelected);
        }

        /// <summary>
        /// Waits until the view is visible and then for time seconds, so the new buttons exist
        /// before their selection events are attached and one is selected.
        /// </summary>
        private IEnumerator InitJoystick(float time = 0.2f)
        {
            if (isSelecting) {
                yield break;
            }
            isSelecting = true;
            while (!isVisible) {
                yield return null;
            }
            yield return new WaitForSeconds(time);
            SubscribeOnChoiceSelection();
            SetDefaultSelectUI(GetDefaultSelectUI());
            SelectUI();
            isSelecting = false;
        }

        /// <summary>
        /// Attaches selection handlers only while a joystick is active, to choice buttons, town
        /// locations and the first loot chest's slots. A town with a null location list, or a chest
        /// with no slots, ends the method at that point.
        /// </summary>
        private void SubscribeOnChoiceSelection()
        {
            if (!SettingsManager.Instance.IsJoystickActive()) {
                return;
            }
            for (int i=0; i < renderedChoices.Count; i++) {
                renderedChoices[i].GetComponent<UISelectable>().OnSelected += OnSelect;
                renderedChoices[i].GetComponent<UISelectable>().OnDeselected += OnDeselect;
            }

            TownView townView = GetComponentInChildren<TownView>();
            if (townView != null) {
                    
                if (townView.GetTownLocations() == null) {
                    return;
                }
                foreach (UISelectable uISelectable in townView.GetTownLocations()) {
                    uISelectable.OnSelected += OnSelect;
                    uISelectable.OnDeselected += OnDeselect;
                }
            }

            StoryLootChestView storyLootChestView = GetComponentInChildren<StoryLootChestView>();
            if (storyLootChestView != null) {
                if (storyLootChestView.lootSlots.Length == 0) {
                    return;
                }
                foreach (LootSlotView lootSlotView in storyLootChestView.lootSlots) {
                    lootSlotView.GetUISelectable().OnSelected += OnSelect;
                    lootSlotView.GetUISelectable().OnDeselected += OnDeselect;
                }
            }
        }

        /// <summary>
        /// Mirrors SubscribeOnChoiceSelection on the same objects. It depends on the joystick
        /// setting and on the same early returns.
        /// </summary>
        private void UnsubscribeOnChoiceDeselection()
        {
            if (!SettingsManager.Instance.IsJoystickActive()) {
                return;
            }
            for (int i=0; i < renderedChoices.Count; i++) {
                renderedChoices[i].GetComponent<UISelectable>().OnSelected -= OnSelect;
                renderedChoices[i].GetComponent<UISelectable>().OnDeselected -= OnDeselect;
            }

            
            TownView townView = GetComponentInChildren<TownView>();
            if (townView != null) {
                    
                if (townView.GetTownLocations() == null) {
                    return;
                }
                foreach (UISelectable uISelectable in townView.GetTownLocations()) {
                    uISelectable.OnSelected -= OnSelect;
                    uISelectable.OnDeselected -= OnDeselect;
                }
            }

            StoryLootChestView storyLootChestView = GetComponentInChildren<StoryLootChestView>();
            if (storyLootChestView != null) {
                if (storyLootChestView.lootSlots.Length == 0) {
                    return;
                }
                foreach (LootSlotView lootSlotView in storyLootChestView.lootSlots) {
                    lootSlotView.GetUISelectable().OnSelected -= OnSelect;
                    lootSlotView.GetUISelectable().OnDeselected -= OnDeselect;
                }
            }
        }

        /// <summary>
        /// Prefers the first town location, then the first choice button, and returns null when
        /// there is neither. A town view must have at least one location.
        /// </summary>
        private GameObject GetDefaultSelectUI()
        {
            TownView townView = GetComponentInChildren<TownView>();
            if (renderedChoices == null && townView == null) {
                return null;
            }
            if (renderedChoices.Count == 0 && townView == null) {
                return null;
            }
            if (townView != null) {
                return townView.GetTownLocations()[0].gameObject;
            }
            return renderedChoices[0].gameObject;
        }

        /// <summary>
        /// Starts the next refresh as a new page. The stored clone is replayed by RefreshView only
        /// when the restored story cannot continue.
        /// </summary>
        public void Load(GameSave gameSave)
        {
            isContinueChoice = false;
            loadedContent = ObjectCopier.Clone(gameSave.renderedContent);
        }
    }
}
