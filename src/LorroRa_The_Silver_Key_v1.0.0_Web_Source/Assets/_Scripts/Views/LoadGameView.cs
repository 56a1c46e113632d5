/*
 * Lists saved games as selectable tabs and lets the player load, overwrite or delete a save, or
 * create a new one, from mouse clicks or joystick buttons. RefreshView rebuilds everything from
 * the GameSaveManager storage each time the view is shown or a save is deleted: it resets the
 * buttons, destroys the old tabs, adds a "new save" tab first when in save mode, adds one tab per
 * non-resume save, then wires up/down joystick links and the default selection. Tabs act as a
 * radio group through RefreshAllTabs, and the active tab's toggle decides which save id the load,
 * save and delete actions use. SetSave must be called before Show, because RefreshView reads the
 * mode flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using LorroRa.Helpers;

namespace LorroRa
{
    /// <summary>
    /// The LoadGameView class is responsible for managing the view of saved games in the game, allowing the player to load
    /// , delete or save games.
    /// 
    /// The class has several public properties that are used to display information about the saved
    /// games, such as the title, load button, delete button, save button, scrollbar, and capacity text. It also defines a
    /// list of LoadGameTab objects to display the saved games and uses a GameSaveManager to load and save game data.
    /// 
    /// The LoadGameView class has methods to initialize the view, handle user input through the Update method, show and
    /// hide the view through Show and Hide methods respectively, set the view to save or load mode through SetSave method,
    /// refresh the view through RefreshView method, create tabs for saved games, handle clicks and selections on tabs
    /// through OnTabButtonClick and OnTabButtonSelect methods, and handle click events on the load, delete, and save buttons
    /// through OnLoadButtonClick, OnDeleteButtonClick, and OnSaveButtonClick methods respectively.
    /// 
    /// This class inherits from the DialogueView class.
    /// </summary>
    public class LoadGameView : DialogueView
    {
        /// <summary>
        /// Used both for the capacity text and to refuse new saves once storage holds this many.
        /// </summary>
        private const int MaxSaves = Constants.MAX_SAVES_CAPACITY;

        // ===========================
        // Inspector fields
        // ===========================

        public Text title;
        /// <summary>
        /// The load, delete and save buttons each have a matching joystick hint image that the
        /// SetActiveBtn helpers show and hide together with the button.
        /// </summary>
        public Button loadBtn;
        public Image joystickLoadBtn;
        public Button deleteBtn;
        public Image joystickDeleteBtn;
        public Button saveBtn;
        public Image joystickSaveBtn;
        public CustomScrollbar scrollbar;
        public Text capcityText;
        public GameObject emptyContainer;
        public Transform contentContainer;
        public LoadGameTab loadGameTabPrefab;
        public LoadGameTab saveGameTabPrefab;
        public CharacterList charactersDB;

        // ===========================
        // Events and delegates
        // ===========================

        public Action<string> LoadButtonClicked;

        // ===========================
        // Private fields
        // ===========================

        private GameSaveManager saveManager;
        /// <summary>
        /// Rebuilt on each RefreshView, in the same order as the tabs on screen; the index order
        /// drives joystick navigation and the scrollbar position.
        /// </summary>
        private List<LoadGameTab> loadGameTabs;
        /// <summary>
        /// Chooses save mode (save tab, save button, "Sauver Partie" title) over load mode. Set by
        /// SetSave and read only when the view is rebuilt or a button is pressed.
        /// </summary>
        private bool isSave;
        private List<GameSave> savedGames = new List<GameSave>();
        /// <summary>
        /// Reused builder for the capacity message, cleared before each use.
        /// </summary>
        private StringBuilder sb = new StringBuilder();

        // ===========================
        // Unity message methods
        // ===========================

        protected override void Awake()
        {
            base.Awake();
            // Caches the save manager; RefreshView tolerates it or its Storage being null by
            // showing no saves.
            saveManager = MonoSingleton<GameSaveManager>.Instance;
        }

        private void Start()
        {
            saveManager = MonoSingleton<GameSaveManager>.Instance;
        }

        protected override void Update()
        {
            base.Update();

            // Joystick shortcuts are ignored while hidden or while a modal is open, so a press
            // meant for a confirmation dialog doesn't also trigger an action here.
            if (!isVisible)
            {
                return;
            }
            if (ModalController.Instance.IsVisible())
            {
                return;
            }

            // X deletes the active save; the early returns mean only one action runs per frame.
            if (InputManager.GetButtonDown("JoystickX"))
            {
                OnDeleteButtonClick();
                return;
            }

            // Y is the confirm button: it saves in save mode and loads otherwise.
            if (InputManager.GetButtonDown("JoystickY"))
            {
                if (isSave)
                {
                    OnSaveButtonClick();
                }
                else
                {
                    OnLoadButtonClick();
                }
                return;
            }

        }

        // ===========================
        // Public methods
        // ===========================

        public override void Show()
        {
            base.Show();
            // Rebuilds from current storage every time the view opens, so saves added or removed
            // elsewhere are shown.
            RefreshView();
        }

        public void SetSave(bool isSave)
        {
            this.isSave = isSave;
        }

        public void RefreshView()
        {
            // update title
            title.text = "Charger Partie";

            // get available saves
            savedGames = new List<GameSave>();
            // Falls back to the empty list so the rest of the rebuild still runs without storage.
            if (saveManager != null && saveManager.Storage != null)
            {
                savedGames = saveManager.Storage.FindAllSavesByDateTime();
            }

            // The "no saves" placeholder appears only in load mode; in save mode the new-save tab
            // is always there.
            emptyContainer.SetActive(savedGames.Count == 0 && !isSave);

            // update buttons
            deleteBtn.interactable = false;
            // Both action buttons start non-interactable; RefreshAllTabs enables the one for the
            // current mode once a tab is activated.
            SetActiveBtnLoad(true);
            loadBtn.interactable = false;
            SetActiveBtnSave(false);

            // clear previous tabs
            RemoveTabs();

            // show save ui
            if (isSave)
            {
                title.text = "Sauver Partie";
                SetActiveBtnLoad(false);
                SetActiveBtnSave(true);
                saveBtn.interactable = false;
                // Created before CreateTabs, so in save mode the new-save tab is index 0, the
                // first tab in joystick navigation and the default selection.
                CreateSaveTab();
            }

            // show available saved games
            CreateTabs();

            // update save capacity
            capcityText.text = ConstructCapacityMsg();


            // setup joystick navigation
            UpdateJoystickNavigation();


            // Select first UI element
            SetDefaultSelectUI(GetDefaultUISelected());
            // Selection is applied through the SelectUIDelayed coroutine with 0.1 rather than
            // right away.
            StartCoroutine(SelectUIDelayed(0.1f));

        }

        /// <summary>
        /// Builds "count/max (percent%)" from the storage count, which includes every stored save,
        /// not only the tabs listed.
        /// </summary>
        private string ConstructCapacityMsg()
        {
            sb.Clear();
            sb.Append(MonoSingleton<GameSaveManager>.Instance.Storage.GetCount());
            sb.Append("/");
            sb.Append(MaxSaves);
            sb.Append(" ");
            sb.Append("(");
            sb.AppendFormat(Utils.CalculatePercentage(MaxSaves, MonoSingleton<GameSaveManager>.Instance.Storage.GetCount()).ToString());
            sb.Append("%)");
            
            return sb.ToString();
        }

        /// <summary>
        /// Clears the container and the list together, so stale tabs never stay in loadGameTabs.
        /// </summary>
        private void RemoveTabs()
        {
            TransformHelper.RemoveChildren(contentContainer);
            loadGameTabs = new List<LoadGameTab>();
        }

        private void CreateTabs()
        {
            foreach (GameSave save in savedGames)
            {
                // Resume saves are kept in storage but never offered as tabs.
                if (save.isResume)
                {
                    continue;
                }

                LoadGameTab tab = Instantiate(loadGameTabPrefab, contentContainer);
                tab.SetToggleInactiveButReady();
                tab.Init(
                    save.guid,
                    save.label,
                    save.desc,
                    MonoSingleton<GamebookManager>.Instance.GetLocationLabel(save.location),
                    save.datetime,
                    charactersDB.FindPortraitBySpriteName(save.iconName),
                    save.isIronman
                );
                // The tab calls back into this view both when clicked and when selected by
                // navigation.
                tab.TabClicked += OnTabButtonClick;
                tab.TabSelected += OnTabButtonSelect;
                loadGameTabs.Add(tab);
            }
        }

        /// <summary>
        /// Hooks each tab's selection events, then links neighbours vertically. With three tabs:
        /// tab 0 goes down to 1, tab 1 up to 0 and down to 2, tab 2 up to 1. With zero or one tab
        /// no links are set.
        /// </summary>
        private void UpdateJoystickNavigation()
        {
            for (int i = 0; i < loadGameTabs.Count; i++)
            {
                loadGameTabs[i].GetComponent<UISelectable>().OnSelected += OnSelect;
                loadGameTabs[i].GetComponent<UISelectable>().OnDeselected += OnDeselect;
            }

            if (loadGameTabs.Count <= 1)
            {
                return;
            }

            loadGameTabs[0].UpdateNav(loadGameTabs[1].gameObject, NavigationDirection.Down);
            for (int i = 1; i < loadGameTabs.Count - 1; i++)
            {
                loadGameTabs[i].UpdateNav(loadGameTabs[i - 1].gameObject, NavigationDirection.Up);
                loadGameTabs[i].UpdateNav(loadGameTabs[i + 1].gameObject, NavigationDirection.Down);
            }
            loadGameTabs[loadGameTabs.Count - 1].UpdateNav(loadGameTabs[loadGameTabs.Count - 2].gameObject, NavigationDirection.Up);

        }

        /// <summary>
        /// Returns the first tab, or null when none exist, so the default selection can be empty.
        /// </summary>
        private GameObject GetDefaultUISelected()
        {
            if (loadGameTabs == null)
            {
                return null;
            }
            if (loadGameTabs.Count < 1)
            {
                return null;
            }

            return loadGameTabs[0].gameObject;
        }

        /// <summary>
        /// The save tab's id is not set here through Init; an empty id on the active tab is what
        /// OnSaveButtonClick treats as a new save.
        /// </summary>
        public void CreateSaveTab()
        {
            LoadGameTab saveTab = Instantiate(saveGameTabPrefab, contentContainer);
            saveTab.SetToggleInactiveButReady();
            saveTab.TabClicked += OnTabButtonClick;
            saveTab.TabSelected += OnTabButtonSelect;
            loadGameTabs.Add(saveTab);
        }

        public void CreateLoadTabs_TEST()
        {
            LoadGameTab tab = Instantiate(loadGameTabPrefab, contentContainer);
            tab.SetToggleInactiveButReady();
            tab.Init(
                "1",
                "At scorpion bight before battle with scorpion man",
                "Rank 1 Warrior",
                "Sokara",
                "2020-08-11 16:31",
                charactersDB.FindPortraitByCharacter(MonoSingleton<GamebookManager>.Instance.character),
                false
            );
            tab.TabClicked += OnTabButtonClick;
            loadGameTabs.Add(tab);


            LoadGameTab tab2 = Instantiate(loadGameTabPrefab, contentContainer);
            tab2.SetToggleInactiveButReady();
            tab2.Init(
                "2",
                "Archon Plate",
                "Rank 1 Warrior",
                "Sokara",
                "2020-08-11 12:31",
                charactersDB.FindPortraitByCharacter(MonoSingleton<GamebookManager>.Instance.character),
                false
            );
            tab2.TabClicked += OnTabButtonClick;
            loadGameTabs.Add(tab2);
        }

        /// <summary>
        /// Clicks that leave the tab's toggle off are ignored, with no sound or state change.
        /// </summary>
        public void OnTabButtonClick(LoadGameTab clickedTab)
        {
            if (!clickedTab.toggle.isOn)
            {
                return;
            }
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            RefreshAllTabs(clickedTab);

        }

        /// <summary>
        /// Moves the scrollbar to the selected tab's position as index over (count - 1). With 5
        /// tabs, index 3 gives 0.75 and index 4 gives 1. With 11 tabs, index 9 gives 0.9, which is
        /// snapped to 1 so the list reaches its bottom. Then activates that tab.
        /// </summary>
        public void OnTabButtonSelect(LoadGameTab selectedTab)
        {
            // initialize scrollbar
            int numberOfTabs = loadGameTabs.Count;
            // Returns 0 when the tab is not in the list.
            int selectedTabIndex = GetSelectedTabIndex(selectedTab);

            if (numberOfTabs == 0) // if there is no tabs
            {
                return;
            }

            float scrollBarValue = (float)selectedTabIndex / (float)(numberOfTabs - 1);

            // adjust value to avoid not scrolling all the way to the bottom
            if (scrollBarValue >= 0.9f)
            {
                scrollBarValue = 1;
            }

            // update scrollbar
            scrollbar.UpdateScrollBarValue(scrollBarValue);

            // update all save tabs
            RefreshAllTabs(selectedTab);
        }

        public void OnLoadButtonClick()
        {
            if (!loadBtn.interactable)
            {
                return;
            }

            // An empty id means no tab is active, or the active tab has no id.
            if (GetActiveTabID().Equals(""))
            {
                Debug.LogWarning("Pressing load button but no load tab is clicked!");
                return;
            }

            // Hands the chosen save id to listeners; this view does not load anything itself.
            LoadButtonClicked?.Invoke(GetActiveTabID());
        }

        /// <summary>
        /// Works only when the active tab has a non-empty id. It asks for confirmation, then
        /// deletes the save and rebuilds the whole view so the tabs, capacity text and buttons
        /// match storage.
        /// </summary>
        public void OnDeleteButtonClick()
        {
            string activeTabID = GetActiveTabID();
            if (!activeTabID.Equals(""))
            {
                ModalController.Instance.Choice("Êtes-vous sûr de vouloir supprimer votre sauvegarde ? Vous perdrez toutes les données qui y sont associées.", () =>
                {
                    MonoSingleton<GameSaveManager>.Instance.DeleteGameSaveByID(activeTabID);
                    RefreshView();
                }, null);
            }

        }

        /// <summary>
        /// Runs three checks before overwriting: capacity for new saves, a new save for an empty
        /// id, and the Ironman guard. Only then asks for confirmation.
        /// </summary>
        public void OnSaveButtonClick()
        {
            if (!saveBtn.interactable)
            {
                return;
            }

            LoadGameTab activeTab = GetActiveTab();
            string activeTabID = GetActiveTabID();

            // Check if storage capacity is not reached
            if (MonoSingleton<GameSaveManager>.Instance.Storage.GetCount() >= MaxSaves && activeTab.saveTitle.text.Contains("NEW SAVE"))
            {
                ModalController.Instance.Choice("Nombre maximal de sauvegardes atteint. Veuillez en supprimer une.");
                return;
            }

            // The new-save tab carries an empty id, so this routes to the new-save flow.
            if (activeTabID.Equals("")) // save new story
            {
                StoryController.Instance.OnSaveGameButtonClick();
                return;
            }

            // check if overwritting a Ironman game
            if (MonoSingleton<GameSaveManager>.Instance.Storage.FindIronmanGameSave() != null) // exist ironman game save
            {
                // Refuses to overwrite the Ironman save from this screen, whatever the current
                // game is.
                if (activeTabID == MonoSingleton<GameSaveManager>.Instance.Storage.FindIronmanGameSave().guid) // overwriting ironman save
                {
                    ModalController.Instance.Choice("Attention ! Vous ne pouvez pas écraser une partie en mode Ironman avec une partie normale. Veuillez sélectionner un autre emplacement de sauvegarde.");
                    return;
                }
            }

            // On confirm, saves under the existing tab's title and id so the slot is replaced
            // rather than duplicated, then closes this view.
            ModalController.Instance.Choice("Êtes-vous sûr de vouloir remplacer votre sauvegarde existante ?", () =>
            {
                // save and pass the activeTabID
                StoryController.Instance.SaveGame(
                    activeTab.saveTitle.text, // load the existing label
                    activeTab.id // pass active id
                );
                OnCloseButtonClick(); // go back to loading screen
            }, null);
        }

        // ===========================
        // Private methods
        // ===========================

        private LoadGameTab GetActiveTab()
        {
            // Returns the first tab whose toggle is on, or null if none is.
            LoadGameTab activeTab = null;
            for (int i = 0; i < loadGameTabs.Count; i++)
            {
                if (loadGameTabs[i].toggle.isOn)
                {
                    activeTab = loadGameTabs[i];
                    break;
                }
            }
            return activeTab;
        }

        private string GetActiveTabID()
        {
            string activeTabID = "";
            for (int i = 0; i < loadGameTabs.Count; i++)
            {
                if (loadGameTabs[i].toggle.isOn)
                {
                    activeTabID = loadGameTabs[i].id;
                    break;
                }
            }
            return activeTabID;
        }

        private int GetSelectedTabIndex(LoadGameTab tab)
        {
            int selectedTabIndex = 0;
            for (int i = 0; i < loadGameTabs.Count; i++)
            {
                if (loadGameTabs[i].Equals(tab))
                {
                    selectedTabIndex = i;
                    break;
                }
            }
            return selectedTabIndex;
        }

        /// <summary>
        /// Makes the given tab the only active one and resets every other tab. It enables delete
        /// only for a real save and not the new-save tab, and enables the save or load button
        /// according to the mode. Tabs are matched by GameObject.
        /// </summary>
        private void RefreshAllTabs(LoadGameTab tab)
        {
            for (int i = 0; i < loadGameTabs.Count; i++)
            {
                if (loadGameTabs[i].gameObject.Equals(tab.gameObject))
                {
                    loadGameTabs[i].SetActive();
                    deleteBtn.interactable = !loadGameTabs[i].isSaveTab;
                    if (isSave)
                    {
                        saveBtn.interactable = true;
                    }
                    else
                    {
                        loadBtn.interactable = true;
                    }
                }
                else
                {
                    loadGameTabs[i].SetToggleInactiveButReady();
                }
            }
        }

        private void SetActiveBtnDelete(bool isActive)
        {
            deleteBtn.gameObject.SetActive(isActive);
            joystickDeleteBtn.gameObject.SetActive(isActive);
        }

        private void SetActiveBtnSave(bool isActive)
        {
            saveBtn.gameObject.SetActive(isActive);
            joystickSaveBtn.gameObject.SetActive(isActive);
        }

        private void SetActiveBtnLoad(bool isActive)
        {
            loadBtn.gameObject.SetActive(isActive);
            joystickLoadBtn.gameObject.SetActive(isActive);
        }
    }
}
