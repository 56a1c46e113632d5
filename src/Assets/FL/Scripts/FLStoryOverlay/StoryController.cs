/*
 * Runs the story overlay's user interface and the save and load cycle for one game scene. Awake
 * restores the gamebook state from the current save, creates one view per window from prefab
 * arrays chosen by GetDeviceTypeIndex, registers them in the inherited dialogues list and hides
 * them. OnEnable connects gamebook, achievement, backpack and dialogue events to handlers that
 * queue announcements, show modals or open views. Each frame, Update turns key and joystick input
 * into window toggles, Cancel handling and quick save or load. Saving collects the story,
 * inventories, stash, ships and achievements into a GameSave, and loading pushes a GameSave back
 * into the same components before ChangeMapLocation moves the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ink.Runtime;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using LorroRa.Helpers;

namespace LorroRa
{
  /// <summary>
  /// Fields and methods used but not declared here, such as dialogues, radialDialogues, UICanvas,
  /// overlayView, tutorialView, radialMenuView and ShowUIWindowManually, come from UIController.
  /// </summary>
  public class StoryController : UIController
  {

    /// <summary>
    /// OnEnable and OnDisable subscribe to this reference directly, so it must be assigned in the
    /// inspector or enabling the component throws.
    /// </summary>
    public AchievementsController achievementsController;
    public bool isMapFunctional;
    public CharacterList charactersModel;
    /// <summary>
    /// Raised by AddShip after the harbour has received the ship.
    /// </summary>
    public System.Action OnShipPurchased;
    public System.Action OnCargoPurchased;
    /// <summary>
    /// Raised by LoadMenuScene and LoadCombatScene before the scene load starts. OnEnable
    /// subscribes SaveCurrentStateOnSceneUnload to it, so leaving the scene writes the resume save.
    /// </summary>
    public System.Action OnSceneTransition;
    /// <summary>
    /// Receives the new map id, and is raised by ChangeMapLocation only when the player switches to
    /// another world map.
    /// </summary>
    public System.Action<string> OnWorldMapChanged;
    /// <summary>
    /// Filled by InitTutorialArrows with the arrow for the current device so that
    /// HideTutorialArrows can hide all of them together.
    /// </summary>
    private List<TutorialArrowView> tutorialArrows = new List<TutorialArrowView>();
    /// <summary>
    /// Holds the stackable windows in the order they were opened. When the top window hides,
    /// ShowFirstInLineVisibleTownDialogue pops it and reopens the window beneath it. The stack is
    /// cleared when StoryView is shown and when a game is loaded.
    /// </summary>
    [HideInInspector] public Stack<DialogueView> visibleTownDialoguesStack = new Stack<DialogueView>();
    /// <summary>
    /// Holds the last list passed to SetMapChoicesActive. RefreshActiveMapChoices applies it to the
    /// MapView again, for example after ChangeMapLocation has teleported the player.
    /// </summary>
    private List<Choice> mapChoicesActive = new List<Choice>();
    /// <summary>
    /// Each view property is set once by InstantiateUI and is null until Awake has run.
    /// </summary>
    public StashView stashView { get; private set; }
    public FlaskView flaskView { get; private set; }
    public TravellersBagView travellersBagView { get; private set; }
    public MerchantDialogueView merchantView { get; private set; }
    public QuestsLogView questsLogView { get; private set; }
    public HarbourView harbourView { get; private set; }
    public ShipManifest shipManifest { get; private set; }
    public SpellsView spellsView { get; private set; }
    public PersonalNotesView personalNotesView { get; private set; }
    public WorldmapView worldmapView { get; private set; }
    public MoneyTransferView moneyTransferView { get; private set; }
    public ObjectivesView objectivesView { get; private set; }
    public LoadGameView loadGameView { get; private set; }
    public FloatingMenuView mainMenu { get; private set; }
    public OptionsView optionsView { get; private set; }
    public InputSaveNameView inputSaveFileName { get; private set; }
    public InputRiddleNameView inputRiddleAnswer { get; private set; }
    public InputMunitionStackView inputMunitionStack { get; private set; }
    public PapyrusView papyrusView { get; private set; }
    public ForgeView forgeView { get; private set; }
    public BestiaryView bestiaryView { get; private set; }
    /// <summary>
    /// Awake sets this to the first controller that wakes.
    /// </summary>
    public static StoryController Instance; // UI singleton
    private SettingsManager SettingsManager;
    /// <summary>
    /// Awake switches this overlay on. ChangeMapLocation reads its active state to tell the first
    /// load, where Awake has already refreshed the world, apart from later moves. It hides the
    /// overlay once the world map has finished loading.
    /// </summary>
    [SerializeField] protected LoadingOverlayView _loadingOverlay;
    /// <summary>
    /// Each prefab array is indexed with GetDeviceTypeIndex, so it needs an entry for every index
    /// that method can return, or Instantiate fails with an index out of range.
    /// </summary>
    [SerializeField] private Transform[] controlPanelPrefab;
    private Transform controlPanel;
    [SerializeField] private StashView[] _stashViewPrefab;
    [SerializeField] private FlaskView[] _flaskViewPrefab;
    [SerializeField] private TravellersBagView _travellersBagViewPrefab;
    [SerializeField] private MerchantDialogueView[] _merchantViewPrefab;
    [SerializeField] private QuestsLogView[] _questsLogPrefab;
    [SerializeField] private HarbourView[] _harbourView;
    [SerializeField] private ShipManifest[] _shipManifestPrefab;
    [SerializeField] private SpellsView[] _spellsView;
    [SerializeField] private PersonalNotesView[] _personalNotesView;
    [SerializeField] private WorldmapView[] _worldmapView;
    [SerializeField] private MoneyTransferView[] _moneyTransferView;
    /// <summary>
    /// Fields holding a single prefab instead of an array use the same prefab on every device.
    /// </summary>
    [SerializeField] private ObjectivesView _objectivesView;
    [SerializeField] private LoadGameView[] _loadGameView;
    [SerializeField] private FloatingMenuView[] _mainMenu;
    [SerializeField] private OptionsView[] _optionsView;
    [SerializeField] private InputSaveNameView[] _inputSaveFileName;
    [SerializeField] private InputRiddleNameView[] _inputRiddleAnswer;
    [SerializeField] private InputMunitionStackView[] _inputMunitionStack;
    [SerializeField] private PapyrusView _papyrusViewPrefab;
    [SerializeField] private ForgeView[] _forgeViewPrefab;
    [SerializeField] private StoryView[] _storyViewPrefab;
    private StoryView storyView;
    [SerializeField] private ExtrasView[] _extrasPrefab;
    private ExtrasView extrasView; // Combination of the objectives view and tutorial log
    [SerializeField] private BestiaryView[] _bestiaryPrefab;
    [SerializeField] private AnnouncementView _announcementViewPrefab;
    private AnnouncementView announcementView;
    [SerializeField] private MiniAnnouncementView _miniAnnouncementViewPrefab;
    private MiniAnnouncementView miniAnnouncementView;
    [SerializeField] private JoystickView[] _joystickViewPrefab;
    private JoystickView joystickView;
    [SerializeField] private CodewordsView _codewordsViewPrefab;
    private CodewordsView codewordsView;
    /// <summary>
    /// Hint uses the arrow arrays per device, while tutorialArrowMap and tutorialArrowStatuses are
    /// shared by all devices.
    /// </summary>
    [SerializeField] private TutorialArrowView[] tutorialArrowQuests;
    [SerializeField] private TutorialArrowView tutorialArrowMap;
    [SerializeField] private TutorialArrowView[] tutorialArrowInventory;
    [SerializeField] private TutorialArrowView[] tutorialArrowHelp;
    [SerializeField] private TutorialArrowView tutorialArrowStatuses;
    [SerializeField] private PlayerFrameView playerFrameView;
    /// <summary>
    /// QuickSave sets this flag. HandleQuickSaveLoad then adds frame time to quickSaveSpamTimer and
    /// ignores both F5 and F9 until the timer reaches waitTimeToPreventQuickSaveSpam. At 60 frames
    /// per second that is about 120 frames after the save.
    /// </summary>
    private bool isQuickSaving = false;
    /// <summary>
    /// Once LoadCombatScene sets this flag, quick save and quick load stay blocked for as long as
    /// this controller exists.
    /// </summary>
    private bool isCombatLoading = false;
    private float waitTimeToPreventQuickSaveSpam = 2f;
    private float quickSaveSpamTimer;

    protected override void Awake()
    {
      base.Awake();

      // The first controller to wake becomes Instance. A later one destroys its own GameObject.
      if (Instance == null)
      {
        Instance = this;
      }
      else if (Instance != this)
      {
        Destroy(gameObject);
      }

      this.SettingsManager = SettingsManager.Instance;
      MonoSingleton<CursorManager>.Instance.SetCursor(CursorType.Default);

      // When a current saved state exists, the story state and the game world for the saved map
      // are restored before any view is created below.
      if (GameSaveManager.Instance.CurrentSavedState != null)
      {
        GamebookManager.Instance.UpdateStoryState(GameSaveManager.Instance.CurrentSavedState.gamebookState);
        SceneTransition.RefreshGameWorld(GamebookManager.Instance.GetPlayerMapLocation());
      }

      // The overlay stays visible until ChangeMapLocation, called through LoadGame from Start,
      // hides it after the world map has loaded.
      _loadingOverlay.gameObject.SetActive(true);
      // InstantiateUI must run first because SetupRadialMenu adds the views it creates.
      // SetMainControlsOnTopLayer moves controlPanel, which InstantiateUI also creates.
      InstantiateUI();
      InitTutorialArrows();
      SetupRadialMenu();

      SetMainControlsOnTopLayer();
    }

    /// <summary>
    /// Each view is created only while its field is null, so a second call does not create
    /// duplicates. The order of the dialogues.Add calls sets the order in the list.
    /// HandleCancelInput searches that list from the end, so when several windows are visible, the
    /// one added later is closed first.
    /// </summary>
    private void InstantiateUI()
    {
      if (moneyTransferView == null)
      {
        // GetDeviceTypeIndex picks the prefab variant for the current device. Every view created
        // under UICanvas becomes a child of the same canvas.
        moneyTransferView = Instantiate(_moneyTransferView[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(moneyTransferView);
      }

      if (inputSaveFileName == null)
      {
        inputSaveFileName = Instantiate(_inputSaveFileName[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(inputSaveFileName);
      }

      if (inputRiddleAnswer == null)
      {
        inputRiddleAnswer = Instantiate(_inputRiddleAnswer[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(inputRiddleAnswer);
      }

      if (inputMunitionStack == null)
      {
        inputMunitionStack = Instantiate(_inputMunitionStack[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(inputMunitionStack);
      }

      if (stashView == null)
      {
        stashView = Instantiate(_stashViewPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(stashView);
      }

      if (flaskView == null)
      {
        flaskView = Instantiate(_flaskViewPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(flaskView);
      }

      if (travellersBagView == null)
      {
        // The traveller's bag and the papyrus view have one prefab for all devices.
        travellersBagView = Instantiate(_travellersBagViewPrefab, UICanvas);
        dialogues.Add(travellersBagView);
      }

      if (merchantView == null)
      {
        merchantView = Instantiate(_merchantViewPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(merchantView);
      }

      if (questsLogView == null)
      {
        questsLogView = Instantiate(_questsLogPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(questsLogView);
      }

      if (extrasView == null)
      {
        extrasView = Instantiate(_extrasPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(extrasView);
      }

      if (bestiaryView == null)
      {
        bestiaryView = Instantiate(_bestiaryPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(bestiaryView);
      }

      if (worldmapView == null)
      {
        worldmapView = Instantiate(_worldmapView[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(worldmapView);
      }

      if (harbourView == null)
      {
        harbourView = Instantiate(_harbourView[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(harbourView);
      }

      if (shipManifest == null)
      {
        shipManifest = Instantiate(_shipManifestPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(shipManifest);
      }

      if (spellsView == null)
      {
        spellsView = Instantiate(_spellsView[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(spellsView);
      }

      if (personalNotesView == null)
      {
        personalNotesView = Instantiate(_personalNotesView[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(personalNotesView);
      }

      if (loadGameView == null)
      {
        loadGameView = Instantiate(_loadGameView[GetDeviceTypeIndex()], UICanvas);
        loadGameView.LoadButtonClicked += OnLoadGameButtonClick;
        dialogues.Add(loadGameView);
      }

      if (optionsView == null)
      {
        optionsView = Instantiate(_optionsView[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(optionsView);
      }

      if (mainMenu == null)
      {
        mainMenu = Instantiate(_mainMenu[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(mainMenu);
      }

      if (storyView == null)
      {
        storyView = Instantiate(_storyViewPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(storyView);
      }

      if (papyrusView == null)
      {
        papyrusView = Instantiate(_papyrusViewPrefab, UICanvas);
        dialogues.Add(papyrusView);
      }

      if (forgeView == null)
      {
        forgeView = Instantiate(_forgeViewPrefab[GetDeviceTypeIndex()], UICanvas);
        dialogues.Add(forgeView);
      }

      // objectivesView is created only when the large interface is off and is never added to
      // dialogues. It is therefore not included in the dialogue events or in Cancel handling, and
      // it stays null when the large interface is on.
      if (objectivesView == null && !SettingsManager.IsLargeUI())
      {
        objectivesView = Instantiate(_objectivesView, UICanvas);
      }

      if (announcementView == null)
      {
        // SetAsLastSibling draws the announcement above every canvas child created before it.
        // Neither announcement view is registered as a dialogue.
        announcementView = Instantiate(_announcementViewPrefab, UICanvas);
        announcementView.transform.SetAsLastSibling();
      }

      if (miniAnnouncementView == null)
      {
        miniAnnouncementView = Instantiate(_miniAnnouncementViewPrefab, UICanvas);
        miniAnnouncementView.transform.SetAsLastSibling();
      }

      if (controlPanel == null)
      {
        controlPanel = Instantiate(controlPanelPrefab[GetDeviceTypeIndex()], UICanvas);
      }

      if (joystickView == null)
      {
        joystickView = Instantiate(_joystickViewPrefab[GetDeviceTypeIndex()], UICanvas);
        // SetAsFirstSibling puts the joystick behind every other canvas child.
        joystickView.transform.SetAsFirstSibling();
      }

      if (codewordsView == null)
      {
        codewordsView = Instantiate(_codewordsViewPrefab, UICanvas);
        dialogues.Add(codewordsView);
      }

      // Runs only after every dialogue view has been registered, so that all of them start hidden.
      DisableAllDialogues();
    }

    /// <summary>
    /// radialDialogues and radialDialogueLabels are parallel lists: the label at index i names the
    /// window at index i. For example, index 1 pairs the character sheet with "INVENTORY". Keep
    /// both lists in the same order when adding entries. This method also needs
    /// InventoryController.Instance to exist during Awake.
    /// </summary>
    private void SetupRadialMenu()
    {
      radialDialogues.Add(storyView);
      radialDialogues.Add(InventoryController.Instance.characterSheet);
      radialDialogues.Add(questsLogView);
      radialDialogues.Add(spellsView);
      radialDialogues.Add(shipManifest);
      radialDialogues.Add(bestiaryView);

      radialDialogueLabels.Add("SHOW STORY");
      radialDialogueLabels.Add("INVENTORY");
      radialDialogueLabels.Add("QUESTS");
      radialDialogueLabels.Add("SPELLS");
      radialDialogueLabels.Add("SHIPS");
      radialDialogueLabels.Add("BESTIARY");
    }

    // returns the camera controller found by tag
    public CameraController GetCameraController()
    {
      // The tag lookup runs on every call and returns null while no object carries the "World
      // Camera" tag.
      GameObject Cam = GameObject.FindGameObjectWithTag("World Camera");

      if (Cam == null)
      {
        return null;
      }

      return Cam.GetComponent<CameraController>();
    }

    /// <summary>
    /// Finds the map through the object tagged "Ground". Every caller in this class checks for
    /// null, because the map may not be loaded.
    /// </summary>
    public MapView GetMapView()
    {
      GameObject Map = GameObject.FindGameObjectWithTag("Ground");

      if (Map == null)
      {
        return null;
      }

      return Map.GetComponent<MapView>();
    }

    /// <summary>
    /// OnDisable removes exactly these handlers, so keep both lists in step or repeated enabling
    /// leaves duplicate handlers. When a dialogue hides, OnDialogueHide runs before
    /// ShowFirstInLineVisibleTownDialogue because delegates are called in the order they were
    /// added.
    /// </summary>
    protected override void OnEnable()
    {
      GamebookManager.Instance.OnQuestUpdated += OnQuestUpdated;
      GamebookManager.Instance.OnGoldenHairSold += OnGoldenHairSold;
      achievementsController.OnAchievementUpdated += OnAchievementUnlocked;
      InventoryController.Instance.backpack.OnItemUsed += OnItemUsed;
      InventoryController.Instance.backpack.OnItemConsumed += OnItemConsumed;
      InventoryController.Instance.backpack.OnItemRemoved += OnItemRemoved;
      tutorialView.TutorialConfirmed += OnConfirmTutorialButtonClick;
      tutorialView.OnDialogueHidden += OnDialogueHide;
      radialMenuView.OnDialogueHidden += OnDialogueHide;

      // Only views registered in dialogues get these handlers. The announcement, joystick,
      // objectives and control panel views do not.
      foreach (var dialogue in dialogues)
      {
        dialogue.OnDialogueHidden += OnDialogueHide;
        dialogue.OnDialogueHidden += ShowFirstInLineVisibleTownDialogue;
        dialogue.OnSelected += OnSelectUI;
        dialogue.OnDeselected += OnDeselectUI;
      }

      OnSceneTransition += SaveCurrentStateOnSceneUnload;

      base.OnEnable();
    }

    protected override void OnDisable()
    {
      GamebookManager.Instance.OnQuestUpdated -= OnQuestUpdated;
      GamebookManager.Instance.OnGoldenHairSold -= OnGoldenHairSold;
      achievementsController.OnAchievementUpdated -= OnAchievementUnlocked;
      InventoryController.Instance.backpack.OnItemUsed -= OnItemUsed;
      InventoryController.Instance.backpack.OnItemConsumed -= OnItemConsumed;
      InventoryController.Instance.backpack.OnItemRemoved -= OnItemRemoved;

      tutorialView.TutorialConfirmed -= OnConfirmTutorialButtonClick;
      tutorialView.OnDialogueHidden -= OnDialogueHide;
      radialMenuView.OnDialogueHidden -= OnDialogueHide;

      foreach (var dialogue in dialogues)
      {
        dialogue.OnDialogueHidden -= OnDialogueHide;
        dialogue.OnDialogueHidden -= ShowFirstInLineVisibleTownDialogue;
        dialogue.OnSelected -= OnSelectUI;
        dialogue.OnDeselected -= OnDeselectUI;
      }

      OnSceneTransition -= SaveCurrentStateOnSceneUnload;

      base.OnDisable();
    }

    /// <summary>
    /// Start runs after every Awake and OnEnable, so all views exist before LoadGame fills them. A
    /// null current save leads LoadGame to show its error modal.
    /// </summary>
    protected override void Start()
    {
      base.Start();
      LoadGame(GameSaveManager.Instance.CurrentSavedState);
    }

    protected override void Update()
    {
      base.Update();
      HandleInput();
    }

    /// <summary>
    /// Moves the control panel to the sibling index just below this controller's own. For example,
    /// if this object is at index 5, the panel moves to index 4.
    /// </summary>
    private void SetMainControlsOnTopLayer()
    {
      int currentIndex = this.transform.GetSiblingIndex();
      currentIndex--;
      controlPanel.transform.SetSiblingIndex(currentIndex);
    }

    /// <summary>
    /// The failed-quest check is skipped while the story is showing a loot chest that holds an
    /// artefact.
    /// </summary>
    private void OnItemRemoved()
    {
      if (storyView.StoryHasLootChestWithArtefact())
      {
        return;
      }
      GamebookManager.Instance.CheckForFailedQuests();
    }

    /// <summary>
    /// While a stacked dialogue is visible, no Cancel, shortcut or quick save input is read.
    /// Otherwise Cancel is handled first, then shortcuts, then F5 and F9.
    /// </summary>
    private void HandleInput()
    {

      if (IsStackedDialogueVisible())
      {
        return;
      }

      HandleCancelInput();
      HandleShortcutKeys();
      HandleQuickSaveLoad();
    }

    private void HandleQuickSaveLoad()
    {
      // Nothing is read during a scene transition animation or after a combat load has started.
      if (SceneTransition.IsAnimating || isCombatLoading)
      {
        return;
      }

      // Until the cooldown has passed, the method returns before any key is checked, so F9 is
      // blocked as well as F5.
      if (isQuickSaving)
      {
        quickSaveSpamTimer += Time.deltaTime;
        if (quickSaveSpamTimer < waitTimeToPreventQuickSaveSpam)
        {
          return;
        }
        isQuickSaving = false;
        quickSaveSpamTimer = 0;
      }

      // Both keys do nothing in ironman mode. F9 hides the visible windows before loading the
      // quick save.
      if (Input.GetKeyDown(KeyCode.F5) && !isQuickSaving && !GamebookManager.Instance.IsIronman())
      {
        QuickSave();
      }
      else if (Input.GetKeyDown(KeyCode.F9) && !GamebookManager.Instance.IsIronman())
      {
        HideVisibleDialogues();
        QuickLoad();
      }
    }

    private void HandleShortcutKeys()
    {
      if (KeyboardShortcutsActive)
      {
        // Do not intersept keyboard shortcuts while map animation is in progress
        if (MinimapController.Instance != null && MinimapController.Instance.Minimap != null && MinimapController.Instance.Minimap.IsAnimating()) return;

        // GetButton is true on every frame the button is held, so holding the button opens the
        // radial menu and skips all other shortcuts on those frames.
        if (Input.GetButton("JoystickRB"))
        {
          if (radialMenuView.isVisible) return;
          radialMenuView.Show();
          return;
        }

        // The else-if chain handles at most one shortcut per frame. Pause, S, Q or J, P, W and B
        // toggle their window by closing it if it is already visible. H and N only open their
        // window.
        if (InputManager.GetButtonDown("Pause"))
        {
          if (mainMenu.isVisible)
          {
            mainMenu.OnCloseButtonClick();
            return;
          }
          OnShowMainMenuClick();
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
          if (spellsView.isVisible)
          {
            spellsView.OnCloseButtonClick();
            return;
          }
          OnShowSpellsButtonClick();
        }
        else if (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.J))
        {
          if (questsLogView.isVisible)
          {
            questsLogView.OnCloseButtonClick();
            return;
          }
          OnShowQuestsLogViewButtonClick();
        }
        else if (Input.GetKeyDown(KeyCode.P))
        {
          if (shipManifest.isVisible)
          {
            shipManifest.OnCloseButtonClick();
            return;
          }
          OnShowShipManifestButtonClick();
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
          if (codewordsView.isVisible)
          {
            codewordsView.OnCloseButtonClick();
            return;
          }
          OnShowCodewordsView();
        }
        else if (Input.GetKeyDown(KeyCode.B))
        {
          if (bestiaryView.isVisible)
          {
            bestiaryView.OnCloseButtonClick();
            return;
          }
          OnShowBestiaryView();
        }
        else if (Input.GetKeyDown(KeyCode.H))
        {
          OnShowTutorialLogButtonClick();

        }
        else if (Input.GetKeyDown(KeyCode.N))
        {
          OnShowNotesButtonClick();
        }

      }
    }

    private void HandleCancelInput()
    {
      if (InputManager.GetButtonDown("Cancel"))
      {

        // An open inventory context menu takes priority and uses up the Cancel press.
        if (InventoryController.Instance.contextMenu.IsVisible()) {
          InventoryController.Instance.contextMenu.Hide();
          return;
        }

        // Searches the dialogues list from the newest entry down to index 0 and acts only on the
        // first visible window it finds.
        int iterator = dialogues.Count - 1;

        while (iterator >= 0)
        {
          if (dialogues[iterator].isVisible)
          {

            // When the story view is showing a city, Cancel leaves the city instead of hiding the
            // view.
            if (dialogues[iterator] is StoryView && storyView.currentCity != null)
            {
              storyView.currentCity.OnLeaveCityBtnClick();
              return;
            }

            // Do not intercept Cancel input while map animation is in progress
            if (MinimapController.Instance != null && MinimapController.Instance.Minimap != null && MinimapController.Instance.Minimap.IsAnimating()) return;

            dialogues[iterator].Hide();
            return;
          }
          iterator--;
        }

        // Reached only when no registered dialogue is visible, so Cancel on the bare map opens the
        // main menu.
        OnShowMainMenuClick();
      }
    }

    /// <summary>
    /// ChangeMapLocation calls this through Invoke by its name as a string, so renaming the method
    /// breaks that call without any compile error.
    /// </summary>
    private void ShowStoryOnSceneLoaded()
    {
      ShowUIWindowManually<StoryView>();
      Hint("hint_welcome");
    }

    // Overide the base variant
    protected override void ShowUIWindow(DialogueView item)
    {

      // If Story View is shown, clear the whole stack
      if (item is StoryView)
      {
        if (visibleTownDialoguesStack.Count > 0)
        {
          visibleTownDialoguesStack.Clear();
        }
      }

      // The window is pushed before the base class shows it. When the story view is shown and is
      // itself stackable, the stack restarts with it as the only entry.
      if (IsStackableDialogue(item))
      {
        visibleTownDialoguesStack.Push(item);
      }

      base.ShowUIWindow(item);
    }

    /// <summary>
    /// When a stackable window hides, this handler runs while that window is still on the stack, so
    /// the overlay stays up. The overlay hides only when the stack is already empty. Map selection
    /// is restored afterwards only if no window is visible.
    /// </summary>
    protected override void OnDialogueHide(DialogueView item)
    {

      if (visibleTownDialoguesStack.Count == 0)
      {
        overlayView.Hide();
      }

      OnDeselectUI(item.gameObject);
      SetDefaultMapChoiceSelected();
    }

    private void SetDefaultMapChoiceSelected()
    {
      // While any window is visible, the map's UI selection is left alone.
      if (IsDialogueVisible())
      {
        return;
      }

      if (GetMapView() == null)
      {
        return;
      }

      GetMapView().SetDefaultUISelected();
    }

    private bool IsStackableDialogue(DialogueView item)
    {
      return item.IsStackable;
    }

    /// <summary>
    /// Modal and tutorial modal windows leave the stack unchanged. Otherwise the hidden window is
    /// popped, assuming it is on top, and the next one is popped and shown again. ShowUIWindow
    /// pushes it back if it is stackable. For example, with Stash on top of Merchant, hiding Stash
    /// leaves the stack holding only Merchant, which is shown again.
    /// </summary>
    private void ShowFirstInLineVisibleTownDialogue(DialogueView currentDialogue)
    {
      if (currentDialogue is ModalView || currentDialogue is TutorialModalView)
      {
        return;
      }

      if (visibleTownDialoguesStack.Count > 0 && IsStackableDialogue(currentDialogue))
      {
        visibleTownDialoguesStack.Pop();
      }

      if (visibleTownDialoguesStack.Count > 0)
      {
        ShowUIWindow(visibleTownDialoguesStack.Pop());
      }
      else
      {
        // When no window is left to reopen, the base class's OnDialogueHidden event is raised with
        // the window that was hidden.
        OnDialogueHidden?.Invoke(currentDialogue);
      }
    }

    /// <summary>
    /// Each call shows at most one hint: the first of the three ids that LocalStorage reports as
    /// not yet shown.
    /// </summary>
    private void HintMapFocus()
    {
      if (!LocalStorage.IsTipShown("hint_map_movement"))
      {
        Hint("hint_map_movement");
      }
      else if (!LocalStorage.IsTipShown("hint_camera_movement"))
      {
        Hint("hint_camera_movement");
      }
      else if (!LocalStorage.IsTipShown("hint_help_access"))
      {
        Hint("hint_help_access");
      }
    }

    /// <summary>
    /// The order of this list does not matter. Hint reads the same arrows from their fields
    /// directly.
    /// </summary>
    private void InitTutorialArrows()
    {
      tutorialArrows.Add(tutorialArrowQuests[GetDeviceTypeIndex()]);
      tutorialArrows.Add(tutorialArrowMap);
      tutorialArrows.Add(tutorialArrowInventory[GetDeviceTypeIndex()]);
      tutorialArrows.Add(tutorialArrowHelp[GetDeviceTypeIndex()]);
      tutorialArrows.Add(tutorialArrowStatuses);
    }

    private void HideTutorialArrows()
    {
      foreach (var item in tutorialArrows)
      {
        item.Hide();
      }
    }

    /// <summary>
    /// The arrow is skipped when its tip is already shown or when a joystick is active. Otherwise
    /// it fades in over 0.2 s after timeDelayed seconds. Hint still sends the text hint to
    /// tutorialView in both cases.
    /// </summary>
    private void HintArrow(string id, TutorialArrowView val, float timeDelayed = 0.6f)
    {
      if (LocalStorage.IsTipShown(id)) return;

      if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) return;

      StartCoroutine(ShowTutorialArrowDelayed(val, timeDelayed));
    }

    IEnumerator ShowTutorialArrowDelayed(TutorialArrowView val, float timeDelayed = 0.6f)
    {
      yield return new WaitForSeconds(timeDelayed);
      val.FadeIn(0.2f);
    }

    /// <summary>
    /// Confirming any tutorial hides every arrow. Confirming "hint_towns" also starts the
    /// "hint_stash_intro" hint.
    /// </summary>
    private void OnConfirmTutorialButtonClick(string id)
    {
      HideTutorialArrows();

      if (id.Equals("hint_towns"))
      {
        Hint("hint_stash_intro");
      }
    }

    /// <summary>
    /// The story view is opened first. The path is applied by a coroutine that waits at least 0.01
    /// s, so it runs on a later frame than the one that opened the view.
    /// </summary>
    public void OnMapChoiceTriggered(string path)
    {
      ShowUIWindowManually<StoryView>();

      StartCoroutine(UpdateStoryDelayed(path));
    }

    IEnumerator UpdateStoryDelayed(string path)
    {
      yield return new WaitForSeconds(0.01f);

      // The bath check reads the path before the story moves along it.
      ManageStinkingClothes(path);

      storyView.UpdateStoryPath(path);
    }

    /// <summary>
    /// When MustTakeBath returns true for the path, the bath is taken and an announcement with the
    /// bath icon is queued for the announcement view.
    /// </summary>
    private void ManageStinkingClothes(string path)
    {
      if (GamebookManager.Instance.MustTakeBath(path))
      {
        GamebookManager.Instance.TakeBath();
        announcementView.announcementQueue.Enqueue(
            new Announcement(
                "C'est l'heure d'un bain rapide",
                "Vous regagnez 1 point de Charisme !",
                announcementView.bathIcon
            )
        );
      }
    }
    #region UI Button handlers

    /// <summary>
    /// If the extras window is open on another tab, only the tab changes. Otherwise the objectives
    /// tab is selected and ExtrasView is shown. This also happens when the window is already open
    /// on that tab.
    /// </summary>
    public void OnShowExtrasButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();

      if (extrasView.isVisible && !extrasView.IsObjectivesTabActive())
      {
        extrasView.ShowObjectivesTab();
      }
      else
      {
        extrasView.ShowObjectivesTab();
        ShowUIWindowManually<ExtrasView>();
      }
    }

    public void OnShowCharacterSheetButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<CharacterSheetView>();
    }

    public void OnShowStashButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<StashView>();
    }

    public void OnShowStoryButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<StoryView>();
    }

    public void OnShowMerchantViewButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<MerchantDialogueView>();
    }

    public void OnShowQuestsLogViewButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<QuestsLogView>();
    }

    public void OnShowCodewordsView()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<CodewordsView>();
    }

    public void OnShowBestiaryView()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<BestiaryView>();
    }

    public void OnShowHarbourViewButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<HarbourView>();
    }

    public void OnShowShipManifestButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<ShipManifest>();
    }

    public void OnShowSpellsButtonClick()
    {
      Hint("hint_skills", 1f);
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<SpellsView>();
    }

    public void OnShowTutorialLogButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();

      if (extrasView.isVisible && !extrasView.IsTutorialLogTabActive())
      {
        extrasView.ShowTutorialLogTab();
      }
      else
      {
        extrasView.ShowTutorialLogTab();
        ShowUIWindowManually<ExtrasView>();
      }
    }

    public void OnShowNotesButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<PersonalNotesView>();
    }

    public void OnShowWorldmapButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<WorldmapView>();
    }

    /// <summary>
    /// One LoadGameView serves both loading and saving. SetSave chooses the mode before the view is
    /// shown.
    /// </summary>
    public void OnShowLoadGameButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      loadGameView.SetSave(false);
      ShowUIWindowManually<LoadGameView>();
    }

    /// <summary>
    /// Sets up the merchant window's MerchantView component as a Market for this knot, with the
    /// town's currency and the fixed title and description shown here. Unlike the other button
    /// handlers, it plays no click sound.
    /// </summary>
    public void OnMarketButtonClick(string knot)
    {
      MerchantView item = merchantView.GetComponent<MerchantView>();
      string title = "Market";
      string desc = "Desc";
      CurrencyType currencyType = TownHelper.GetCurrencyTypeByTown(knot);
      item.Init(knot, ShopType.Market, currencyType, title, desc);
      ShowUIWindowManually<MerchantDialogueView>();
    }

    public void OnShowSaveGameButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      loadGameView.SetSave(true);
      ShowUIWindowManually<LoadGameView>();
    }

    public void OnSaveGameButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<InputSaveNameView>();
    }

    public void OnInputRiddleClick(string riddleID)
    {
      // The riddle id is set before the input window opens.
      inputRiddleAnswer.SetRiddleID(riddleID);
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<InputRiddleNameView>();
    }

    public void OnShowOptionsButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<OptionsView>();
    }

    public void OnShowMainMenuClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<FloatingMenuView>();
    }

    public void OnShowForgeButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      ShowUIWindowManually<ForgeView>();
    }

    /// <summary>
    /// Subscribed to loadGameView.LoadButtonClicked in InstantiateUI. If the lookup returns null,
    /// LoadGame shows its error modal.
    /// </summary>
    public void OnLoadGameButtonClick(string id)
    {
      GameSave gameSave = GameSaveManager.Instance.Storage.FindGameSaveByID(id);
      LoadGame(gameSave);
    }

    /// <summary>
    /// Both money handlers use the same view and set its direction flag before showing it.
    /// </summary>
    public void OnWithdraw()
    {
      moneyTransferView.isDeposit = false;
      ShowUIWindowManually<MoneyTransferView>();
    }

    public void OnDeposit()
    {
      moneyTransferView.isDeposit = true;
      ShowUIWindowManually<MoneyTransferView>();
    }

    /// <summary>
    /// Queues a quest-log announcement and asks for the quests arrow hint after 1 s.
    /// </summary>
    public void OnQuestUpdated(string desc)
    {
      Hint("hint_quest_log", 1f);
      announcementView.announcementQueue.Enqueue(
          new Announcement("Journal de quêtes mis à jour !", desc)
      );
    }

    public void OnSkillLearned(string desc)
    {
      announcementView.announcementQueue.Enqueue(
          new Announcement("Nouvelle compétence !", desc)
      );
    }

    public void OnAchievementUnlocked(Achievement achievement)
    {
      announcementView.announcementQueue.Enqueue(
          new Announcement("Réussite débloquée !", achievement.title, achievement.icon)
      );
    }

    public void OnGoldenHairSold()
    {
      announcementView.announcementQueue.Enqueue(
          new Announcement("Vous gagnez 20 pièces !", "Vous avez coupé et vendu vos cheveux dorés.", announcementView.moneyIcon)
      );
    }

    /// <summary>
    /// Checks run in order: the skill is already known, its requirements are not met, or the
    /// passive or active limit is reached. Each failure shows its modal. The skill is added only
    /// when every check passes. The actual limits come from the two limit checks on
    /// GamebookManager.
    /// </summary>
    public void OnSkillMemorized(Skill skill)
    {
      if (GamebookManager.Instance.character.HasSkill(skill.id))
      {
        ModalController.Instance.Choice("Vous avez déjà mémorisé cette compétence !");
      }
      else
      {
        if (!GamebookManager.Instance.AreRequirementsMet(skill.id))
        {
          ModalController.Instance.Choice("Vous ne pouvez pas encore mémoriser et utiliser cette compétence ! Vous ne remplissez pas les conditions requises !");
        }
        else
        {
          if (skill is PassiveSkill)
          {
            if (GamebookManager.Instance.IsPassiveSkillLimitReached())
            {
              ModalController.Instance.Choice("Vous avez déjà atteint votre limite de 3 compétences passives ! Supprimez l'une de ces compétences et sorts pour en ajouter une nouvelle.");
              return;
            }
          }
          else
          {
            if (GamebookManager.Instance.IsActiveSkillLimitReached())
            {
              ModalController.Instance.Choice("Vous avez déjà atteint votre limite de 4 compétences actives ! Supprimez l'une de ces compétences pour en ajouter une nouvelle.");
              return;
            }
          }
          GamebookManager.Instance.AddSkill(skill.id);
        }
      }
    }

    public void RemoveSkill(Skill skill)
    {
      GamebookManager.Instance.RemoveSkill(skill.id);
    }

    /// <summary>
    /// Only ItemPoison gets a reaction. The message depends on whether the character has the
    /// "blue_liquid" disease.
    /// </summary>
    public void OnItemConsumed(Item item)
    {
      if (item is ItemPoison)
      {
        if (GamebookManager.Instance.character.HasDisease("blue_liquid"))
        {
          ModalController.Instance.Choice("Vous buvez une gorgée de la potion bleue. Elle vous brûle la gorge comme du feu liquide et vous brûle les entrailles. Vos pires craintes se confirment, car elle est toxique.");
        }
        else
        {
          ModalController.Instance.Choice("Tes pires craintes se confirment, car le liquide est toxique ! Cependant, tu sens l'énergie chaleureuse de la bénédiction que tu as reçue de Maka <color=white>guérir</color> ton corps !");
        }
      }
    }

    public void OnItemSoldReaction(string knotPath)
    {
      // Ink's ChoosePathString with resetCallstack set to true jumps the story to the knot. The
      // view is then refreshed and shown.
      GamebookManager.Instance.story.ChoosePathString(knotPath, true);
      storyView.RefreshView();
      ShowUIWindowManually<StoryView>();
    }

    public void OnItemUsed(Item item)
    {
      if (item is ItemTransport)
      {
        // The "teleportation_blocked" flag stops every transport item except "ponopa_seed".
        if (!item.id.Equals("ponopa_seed") && GamebookManager.Instance.HasFlag("teleportation_blocked"))
        {
          ModalController.Instance.Choice("L'influence de Slank sur le monde bloque l'effet de votre objet de téléportation !");
          return;
        }

        // "vade_mecum" also needs IsVadeMecumTeleportSuccessful. When both checks pass, the story
        // jumps to the knot given by TeleportItemDestinationKnotID.
        if (item.id.Equals("vade_mecum") && !GamebookManager.Instance.IsVadeMecumTeleportSuccessful)
        {
          ModalController.Instance.Choice("Vous ne pouvez pas utiliser le Vade Mecum en dehors des villes répertoriées !");
          return;
        }

        GamebookManager.Instance.story.ChoosePathString(GamebookManager.Instance.TeleportItemDestinationKnotID, true);
        storyView.RefreshView();
        ShowUIWindowManually<StoryView>();
      }
      else if (item is ItemMap)
      {
        // Map items open the papyrus view, refreshed first for the item's id.
        papyrusView.RefreshView(item.id);
        ShowUIWindowManually<PapyrusView>();
      }
      else if (item is ItemCurse)
      {
        ModalController.Instance.Choice("À votre grande horreur, la boîte s'avère être remplie d'yeux humains arrachés ! Quel cadeau macabre. Pour avoir rompu votre promesse de ne pas regarder à l'intérieur, vous êtes maudit !");

        // Force Update the Character UI Views to display new Diseases
        if (InventoryController.Instance.backpack.OnCharacterStatsUpdate != null)
        {
          // The stats delegate is called directly after the null check so that the views show the
          // disease the curse just added.
          InventoryController.Instance.backpack.OnCharacterStatsUpdate();
        }
      }
      else if (item is ItemContainer)
      {
        ItemContainer itemContainer = (ItemContainer)item;
        // Containers open the flask or the traveller's bag according to containerType. Any other
        // container type opens nothing.
        if (itemContainer.containerType == ItemContainerType.FLASK)
        {
          ShowUIWindowManually<FlaskView>();
        }
        else if (itemContainer.containerType == ItemContainerType.TRAVELLERS_BAG)
        {
          ShowUIWindowManually<TravellersBagView>();
        }
      }
    }

    /// <summary>
    /// Every purchase adds the ship, requests the achievement again and then raises
    /// OnShipPurchased.
    /// </summary>
    public void AddShip(Item item)
    {
      harbourView.AddShip(item);
      GamebookManager.Instance.AddAch("ACH_BRING_ME_HORIZON");

      if (OnShipPurchased != null)
      {
        OnShipPurchased();
      }
    }

    public void AddCargo(Item item)
    {
      harbourView.PlaceItemIntoShipCargoBar(item);
      if (OnCargoPurchased != null)
      {
        OnCargoPurchased();
      }
    }

    /// <summary>
    /// Stack purchases take two steps: the quantity window receives the item here, and
    /// OnConfirmBuyStacksOfItem then passes the item and chosen amount to the merchant's
    /// MerchantView.
    /// </summary>
    public void OnAttemptBuyStacksOfItem(Item item)
    {
      inputMunitionStack.SetItem(item);
      ShowUIWindowManually<InputMunitionStackView>();
    }

    public void OnConfirmBuyStacksOfItem(Item item, int amount)
    {
      merchantView.GetComponent<MerchantView>().BuyItem(item, amount);
    }

    public void SetMapChoicesActive(List<Choice> choices)
    {
      // Stores the caller's list reference itself, so later changes the caller makes to that list
      // show up at the next refresh.
      mapChoicesActive = choices;
      RefreshActiveMapChoices();
    }

    public void RefreshActiveMapChoices()
    {
      MapView mapCharacter = GetMapView();

      // Without a map nothing is hidden. The stored choices are applied when the map appears and
      // this method runs again.
      if (mapCharacter == null) return;

      // All choices are hidden first, so any choice missing from the list disappears. A null or
      // empty list leaves the map with no choices shown.
      mapCharacter.HideAllMapChoices();

      if (mapChoicesActive == null || mapChoicesActive.Count == 0)
      {
        return;
      }

      for (var i = 0; i < mapChoicesActive.Count; i++)
      {
        mapCharacter.UpdateMapChoiceViewData(mapChoicesActive[i]);
      }
    }

    public void FocusOnMap()
    {
      StartCoroutine(FocusOnMapDelayed());
    }

    /// <summary>
    /// Waits 0.3 s, then points the camera at every visible map choice plus the player and zooms to
    /// fit all of them. For example, three visible choices give four targets. The coroutine ends
    /// without any change if the camera or map is missing.
    /// </summary>
    IEnumerator FocusOnMapDelayed()
    {
      yield return new WaitForSeconds(0.3f);

      CameraController cameraController = GetCameraController();

      MapView mapCharacter = GetMapView();

      if (cameraController == null || mapCharacter == null) yield break;

      cameraController.targets = new List<Transform>();

      Transform[] choices = mapCharacter.GetVisibleMapChoices();

      cameraController.targets.AddRange(choices);
      cameraController.targets.Add(PlayerController.Instance.transform);

      cameraController.ChangeState(CameraController.State.ZoomToFit);
      HintMapFocus();

      // The player is set to Idle only when there are choices to pick from and the player is not
      // currently moving.
      if (choices.Length != 0)
      {
        if (PlayerController.Instance.state != PlayerController.State.IsMoving)
        {
          PlayerController.Instance.ChangeState(PlayerController.State.Idle);
        }
      }

      mapCharacter.SetDefaultUISelected();
    }

    /// <summary>
    /// Five ids also get a tutorial arrow, through HintArrow and its own conditions. Every id,
    /// including those five, is passed to tutorialView.HintDelayed.
    /// </summary>
    public void Hint(string id, float timeDelay = 0.6f)
    {
      if (id == "hint_quest_log")
      {
        HintArrow(id, tutorialArrowQuests[GetDeviceTypeIndex()], timeDelay);
      }
      else if (id == "hint_quest_map")
      {
        HintArrow(id, tutorialArrowMap, timeDelay);
      }
      else if (id == "hint_inventory_access")
      {
        HintArrow(id, tutorialArrowInventory[GetDeviceTypeIndex()], timeDelay);
      }
      else if (id == "hint_help_access")
      {
        HintArrow(id, tutorialArrowHelp[GetDeviceTypeIndex()], timeDelay);
      }
      else if (id == "hint_statuses")
      {
        HintArrow(id, tutorialArrowStatuses, timeDelay);
      }

      tutorialView.HintDelayed(id, timeDelay);
    }

    public void OnMainScreenButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      LoadMenuScene();
    }

    public void OnLoadCombatButtonClick()
    {
      SoundManager.Instance.PlayBtnClick();
      LoadCombatScene();
    }

    #endregion

    /// <summary>
    /// SaveGame copies this rendered content into each save it writes.
    /// </summary>
    public void UpdateOnScreenContent(RenderedContent renderedContent)
    {
      storyView.renderedContent = renderedContent;
    }

    public void LoadMenuScene()
    {
      // OnSceneTransition is raised before the scene load begins, so the resume save captures the
      // state before the scene unloads.
      UISelectedView.Hide();

      // Emit event on Scene Transition
      if (OnSceneTransition != null)
      {
        OnSceneTransition();
      }

      StartCoroutine(SceneTransition.LoadScene(Constants.MENU_SCENE));
    }

    public void LoadCombatScene()
    {
      // Set before the transition so that HandleQuickSaveLoad ignores F5 and F9 from this frame
      // on.
      isCombatLoading = true;
      UISelectedView.Hide();

      // Emit event on Scene Transition
      if (OnSceneTransition != null)
      {
        OnSceneTransition();
      }

      StartCoroutine(SceneTransition.LoadScene(Constants.COMBAT_SCENE));
    }

    public StoryView GetStoryView() {
      return storyView;
    }

    /// <summary>
    /// The world map is switching when a non-empty mapID differs from the current map, or when the
    /// caller forces it. For example, with the current map "sokara", passing "sokara" or "" without
    /// the flag counts as no switch. This is an async void method: it runs synchronously until its
    /// first await, and callers continue while it waits.
    /// </summary>
    public async void ChangeMapLocation(string locationID, string mapID = "", bool isSwitchingWorldMap = false)
    {
      bool IsSwitchingWorldMap = (!mapID.Equals("") && !mapID.Equals(GamebookManager.Instance.GetPlayerMapLocation())) || isSwitchingWorldMap;

      // An active overlay means the first load, where Awake has already refreshed the world.
      // Otherwise windows and selection are hidden, the refresh transition starts, and the method
      // yields each frame until 1.5 s of Time.time have passed before refreshing the world for
      // mapID.
      if (!_loadingOverlay.gameObject.activeSelf)
      {
        HideVisibleDialogues();
        HideVisibleSelection();
        StartCoroutine(SceneTransition.RefreshScene());

        var end = Time.time + 1.5f;
        while (Time.time < end)
        {
          await System.Threading.Tasks.Task.Yield();
        }

        SceneTransition.RefreshGameWorld(mapID);
      }

      // Both paths wait here until the world map has finished loading. Only then is the overlay
      // hidden and the player teleported.
      while (SceneTransition.IsWorldMapLoading)
      {
        await System.Threading.Tasks.Task.Yield();
      }

      _loadingOverlay.gameObject.SetActive(false);
      PlayerController.Instance.Teleport(locationID);
      // Choices are applied again after the teleport, because the world may have been reloaded.
      RefreshActiveMapChoices();

      // On a map switch, the golden hair is handled before the stored map location changes. The
      // minimap title and OnWorldMapChanged then follow. Otherwise only the character view is
      // updated.
      if (IsSwitchingWorldMap)
      {
        GamebookManager.Instance.HandleGoldenHair();
        GamebookManager.Instance.SetPlayerMapLocation(mapID);

        MinimapController.Instance.RefreshMinimapTitle();
        if (OnWorldMapChanged != null)
        {
          OnWorldMapChanged(mapID);
        }
      }
      else
      {
        GamebookManager.Instance.UpdateCharacterUIView();
      }

      // The story window opens 0.85 s later through ShowStoryOnSceneLoaded, which also shows the
      // welcome hint.
      Invoke("ShowStoryOnSceneLoaded", 0.85f);
    }

    public void TeleportPlayerToYellowport()
    {
      // Sends the story to the "yellowport" path and moves the player to location "yellowport" on
      // map "sokara".
      OnMapChoiceTriggered("yellowport");
      ChangeMapLocation("yellowport", "sokara");
    }

    public bool IsAllowedInCastleOfLostSouls()
    {
      // Each of the three access checks returns false only when the player is on the restricted
      // map and the matching check on GamebookManager fails. In every other case it returns true.
      if (GamebookManager.Instance.IsLostSoulsLocation() && !GamebookManager.Instance.IsCastleOfLostSoulsDLC())
      {
        return false;
      }
      return true;
    }

    public bool IsAllowedInAkatsurai()
    {
      if (GamebookManager.Instance.GetPlayerMapLocation().Equals("akatsurai") && !GamebookManager.Instance.IsAkatsuraiDLC())
      {
        return false;
      }
      return true;
    }

    public bool IsAllowedInAnkonKonu()
    {
      string playerMapLocation = GamebookManager.Instance.GetPlayerMapLocation();

      // Both "violet_ocean" and "feathered_lands" depend on the same IsVioletOceanDLC check.
      if (playerMapLocation.Equals("violet_ocean") || playerMapLocation.Equals("feathered_lands"))
      {
        if (!GamebookManager.Instance.IsVioletOceanDLC())
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Two seconds after a load, the three areas are checked in order. The first one that fails
    /// sends the player to Yellowport and ends the coroutine. If all pass, nothing happens.
    /// </summary>
    private IEnumerator TeleportToYellowportIfNotAllowedInCurrentArea()
    {
      yield return new WaitForSeconds(2);

      if (!IsAllowedInCastleOfLostSouls())
      {
        TeleportPlayerToYellowport();
        yield break;
      }

      if (!IsAllowedInAkatsurai())
      {
        TeleportPlayerToYellowport();
        yield break;
      }

      if (!IsAllowedInAnkonKonu())
      {
        TeleportPlayerToYellowport();
        yield break;
      }
    }

    public void LoadGame(GameSave gameSave)
    {
      // A null save, or one whose ink version does not pass the check, shows the error modal. Its
      // callback returns to the main screen, and nothing is loaded.
      if (gameSave == null || !GamebookManager.Instance.IsGameSaveInkVersionValid(gameSave.inkVersion))
      {
        ModalController.Instance.Choice("Error! The save data has been tampered with or corrupted due to a patch change!", () =>
        {
          OnMainScreenButtonClick();
        });
        return;
      }

      // The map is read before UpdateStoryState replaces the story state, so comparing it with the
      // map afterwards shows whether the world map changed.
      string oldMapLocation = GamebookManager.Instance.GetPlayerMapLocation();

      InventoryController.Instance.inventory.UnsetInventory();

      GamebookManager.Instance.SetLastActiveKnotID(gameSave.lastActiveKnotID);
      GamebookManager.Instance.UpdateStoryState(gameSave.gamebookState);

      InventoryController.Instance.backpack.Load(gameSave);
      InventoryController.Instance.inventory.Load(gameSave);
      // The three stash inventories use indices 0 to 2, matching stashInventory, stashInventory1
      // and stashInventory2 written by SaveGame.
      stashView.stashInventories[0].Load(gameSave);
      stashView.stashInventories[1].Load(gameSave);
      stashView.stashInventories[2].Load(gameSave);
      flaskView.GetFlaskInventory().Load(gameSave);
      travellersBagView.GetTravellersBagInventory().Load(gameSave);

      storyView.Load(gameSave);
      ShipsController.Instance.Load(gameSave);
      AchievementsController.Instance.Load(gameSave);
      // LocalStorage is emptied and only LastActiveKnotID is written back.
      LocalStorage.DeleteAll();
      LocalStorage.LastActiveKnotID = gameSave.lastActiveKnotID;

      string newMapLocation = GamebookManager.Instance.GetPlayerMapLocation();
      bool newLocation = !oldMapLocation.Equals(newMapLocation);

      // Stacked windows from before the load are dropped so that none of them reopens afterwards.
      visibleTownDialoguesStack.Clear();

      // Because ChangeMapLocation is async void, the lines after it can run before the teleport
      // and the map-choice refresh have finished.
      ChangeMapLocation(gameSave.lastActiveKnotID, newMapLocation, newLocation);

      storyView.RefreshView();
      playerFrameView.RefreshView();

      forgeView.ClearForgeItem();

      playerFrameView.GetComponentInChildren<DiseasesContainerView>().RefreshView();

      GamebookManager.Instance.CheckForExtremePredjudiceAch();
      GamebookManager.Instance.ManageEternalVigor();

      StartCoroutine(TeleportToYellowportIfNotAllowedInCurrentArea());
    }

    /// <summary>
    /// Any exception while gathering or storing the save is logged, and no save is stored. The
    /// description joins "Niveau ", the rank value, a space and the profession text passed through
    /// FirstLetterToUpper.
    /// </summary>
    public void SaveGame(string title, string guid = "", bool isQuickSave = false, bool isResumeSave = false)
    {
      try
      {
        InventoryController.Instance.StoreActiveWeaponStatus();
        GameSave gameSave = new GameSave
        {
          label = title,
          desc = "Niveau " + GamebookManager.Instance.character.rank.Value.ToString() + " " + GamebookManager.Instance.character.profession.ToString().FirstLetterToUpper(),
          location = GamebookManager.Instance.GetPlayerMapLocation(),
          iconName = CharacterController.Instance.GetPortrait().name,
          lastActiveKnotID = GamebookManager.Instance.GetLastActiveKnotID(),
          inkVersion = GamebookManager.Instance.GetLoadedGameStateInkVersion(),
          isIronman = GamebookManager.Instance.IsIronman(),
          isQuickSave = isQuickSave,
          isResume = isResumeSave,
          gamebookState = GamebookManager.Instance.GetCurrentGamebookState(),
          renderedContent = ObjectCopier.Clone(storyView.renderedContent),
          equippedInventory = InventoryController.Instance.inventory.GetInventoryData(),
          backpackInventory = InventoryController.Instance.backpack.GetInventoryData(),
          stashInventory = stashView.stashInventories[0].GetInventoryData(),
          stashInventory1 = stashView.stashInventories[1].GetInventoryData(),
          stashInventory2 = stashView.stashInventories[2].GetInventoryData(),
          flaskInventory = flaskView.GetFlaskInventory().GetInventoryData(),
          travellersBagInventory = travellersBagView.GetTravellersBagInventory().GetInventoryData(),
          ships = ObjectCopier.Clone(ShipsController.Instance.shipDatabase),
          achievementsData = ObjectCopier.Clone(AchievementsController.Instance.GetAchievementsData())
        };

        // A non-empty guid is copied onto the save. QuickSave, SaveIronmanGame and
        // SaveCurrentStateOnSceneUnload pass the guid of the save they found. An empty guid keeps
        // the value GameSave already has.
        if (!string.IsNullOrEmpty(guid))
        {
          gameSave.guid = guid;
        }

        // A resume save also becomes the current saved state, which Awake and Start read the next
        // time this scene loads.
        if (isResumeSave)
        {
          GameSaveManager.Instance.SetCurrentSavedState(gameSave);
        }

        GameSaveManager.Instance.StoreGameSave(gameSave);
      }
      catch (System.Exception ex)
      {
        Debug.LogError("Échec de la sauvegarde du jeu : " + ex.Message);
      }
    }

    public void QuickSave()
    {
      // The flag is set first, so the two-second cooldown starts even when the save is refused
      // below.
      isQuickSaving = true;
      var gameSave = GameSaveManager.Instance.Storage.FindQuickSave();

      if (gameSave != null)
      {
        SaveGame("Quick Save : " + GamebookManager.Instance.character.name, gameSave.guid, true);
      }
      else
      {
        // A new quick save slot is refused when the count has reached MAX_SAVES_CAPACITY. The
        // modal is shown and the mini announcement is skipped.
        if (GameSaveManager.Instance.Storage.GetCount() >= Constants.MAX_SAVES_CAPACITY)
        {
          ModalController.Instance.Choice("Nombre maximal de sauvegardes atteint. Veuillez en supprimer une.");
          return;
        }
        SaveGame("Quick Save : " + GamebookManager.Instance.character.name, "", true);
      }
      // Shown after SaveGame returns, including when SaveGame caught and logged an exception.
      miniAnnouncementView.Show();
    }

    /// <summary>
    /// With no quick save, nothing happens. When F9 triggered the call, the windows have already
    /// been hidden.
    /// </summary>
    public void QuickLoad()
    {
      GameSave quickSave = GameSaveManager.Instance.Storage.FindQuickSave();
      if (quickSave == null)
      {
        return;
      }
      LoadGame(quickSave);
    }

    /// <summary>
    /// Uses the existing ironman save's guid when one is found. Otherwise a new save is written
    /// with the character's name as its label.
    /// </summary>
    public void SaveIronmanGame()
    {
      var ironmanGameSave = GameSaveManager.Instance.Storage.FindIronmanGameSave();

      if (ironmanGameSave != null)
      {
        SaveGame(GamebookManager.Instance.character.name, ironmanGameSave.guid);
      }
      else
      {
        SaveGame(GamebookManager.Instance.character.name);
      }
    }

    /// <summary>
    /// Looks for an existing resume save and passes its guid when one is found. Both branches call
    /// SaveGame with isResumeSave set, so the save also becomes the current saved state.
    /// </summary>
    private void SaveCurrentStateOnSceneUnload()
    {
      var resumeSave = GameSaveManager.Instance.Storage.FindResumeSave();

      if (resumeSave != null)
      {
        SaveGame(GamebookManager.Instance.character.name, resumeSave.guid, false, true);
      }
      else
      {
        SaveGame(GamebookManager.Instance.character.name, "", false, true);
      }
    }

    //Called when the application is stopped or closed by the player
    void OnApplicationQuit()
    {
      // In ironman mode, the ironman save is written before the resume save. The resume save is
      // written on every quit.
      if (GamebookManager.Instance.IsIronman())
      {
        SaveIronmanGame();
      }
      SaveCurrentStateOnSceneUnload();
    }
  }
}
