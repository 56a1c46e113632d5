/*
 * Builds and runs the main menu screen: it sets up the menu as a single shared instance, creates
 * each menu panel from a prefab chosen by device type, and routes button clicks to panels, saves
 * or scene loads. Awake creates the panels so that OnEnable can subscribe to their events, and
 * OnDisable removes the same handlers. Update offers to switch to a gamepad that was plugged in
 * after the scene loaded, and handles Cancel by closing the most recently added visible dialogue
 * or asking to quit. Gamepad focus is reset to the main menu whenever the last open dialogue
 * closes or a DLC slot changes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace LorroRa
{
    public class MenuController : UIController
    {
        /// <summary>
        /// Set by the first instance to wake; any later instance destroys its own GameObject.
        /// </summary>
        public static MenuController Instance;

        /// <summary>
        /// Forwarded from the tutorial view's hide event, so outside code can react without holding
        /// a reference to that view.
        /// </summary>
        public Action<DialogueView> OnTutorialModalHidden;

        public Transform                     canvas;
        public Transform                     menuContainerTransform;
        /// <summary>
        /// Each prefab array is indexed by GetDeviceTypeIndex(), so every array needs an entry at
        /// each index that call can return; for example, an index of 1 instantiates
        /// OptionsPrefab[1].
        /// </summary>
        [SerializeField] private OptionsView[]     OptionsPrefab;
        private                  OptionsView       OptionsView;
        [SerializeField] private CharacterCreationScreenView[] CharCreateScreenViewPrefab;
        private                  CharacterCreationScreenView   CharCreateScreenView;
        public                   ExtrasView[]      ExtrasPrefab;
        private                  ExtrasView        ExtrasView;
        [SerializeField] private LoadGameView[]    LoadGamePrefab;
        private                  LoadGameView      LoadGameView;
        [SerializeField] private NewsView[]        NewsViewPrefab;
        private                  NewsView          NewsView;
        [SerializeField] private DLCContainerView[] DLCSlotsViewPrefab;
        private                  DLCContainerView   DLCSlotsView;
        [SerializeField] private MainMenuView[]     MainMenuPrefab;
        private                  MainMenuView       MainMenu;

        [SerializeField] private Text version;

        private SettingsManager SettingsManager;

        /// <summary>
        /// Records whether a gamepad was already connected when the scene loaded, so the switch
        /// prompt in Update only appears for one connected later.
        /// </summary>
        bool isJoystickPluggedWhenSceneLoaded = false;
        bool isJoystickModalShown             = false;

        protected override void Awake()
        {
            base.Awake();

            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            SettingsManager = SettingsManager.Instance;

            // Dialogue panels go under the canvas and into the dialogues list, which Cancel
            // handling and visibility counting walk; news, DLC and main menu panels go under the
            // menu container and stay out of that list.
            if (OptionsView == null)
            {
                OptionsView = Instantiate(OptionsPrefab[GetDeviceTypeIndex()], canvas);
                dialogues.Add(OptionsView);
            }

            if (ExtrasView == null)
            {
                ExtrasView = Instantiate(ExtrasPrefab[GetDeviceTypeIndex()], canvas);
                dialogues.Add(ExtrasView);
            }

            if (LoadGameView == null)
            {
                LoadGameView                   =  Instantiate(LoadGamePrefab[GetDeviceTypeIndex()], canvas);
                LoadGameView.LoadButtonClicked += LoadGame;
                dialogues.Add(LoadGameView);
            }

            if (CharCreateScreenView == null)
            {
                CharCreateScreenView = Instantiate(CharCreateScreenViewPrefab[GetDeviceTypeIndex()], canvas);
                // Moving it to the last sibling draws it above the other dialogue panels created
                // before it.
                CharCreateScreenView.transform.SetAsLastSibling();
                dialogues.Add(CharCreateScreenView);
            }

            if (NewsView == null)
            {
                NewsView = Instantiate(NewsViewPrefab[GetDeviceTypeIndex()], menuContainerTransform);
            }

            if (DLCSlotsView == null)
            {
                DLCSlotsView = Instantiate(DLCSlotsViewPrefab[GetDeviceTypeIndex()], menuContainerTransform);
            }

            if (MainMenu == null)
            {
                var deviceType = GetDeviceTypeIndex();
                MainMenu = Instantiate(MainMenuPrefab[deviceType], menuContainerTransform);
            }
        }

        protected override void OnEnable()
        {
            // Only the left-most and right-most DLC slots are watched; a change in either rewires
            // gamepad navigation through OnDLCStateChanged.
            DLCSlotsView.GetLeftMostDLCSlot().OnDLCSlotUpdate  += OnDLCStateChanged;
            DLCSlotsView.GetRightMostDLCSlot().OnDLCSlotUpdate += OnDLCStateChanged;

            OptionsView.OnSelected   += OnSelectUI;
            OptionsView.OnDeselected += OnDeselectUI;

            ExtrasView.OnSelected   += OnSelectUI;
            ExtrasView.OnDeselected += OnDeselectUI;

            CharCreateScreenView.OnSelected   += OnSelectUI;
            CharCreateScreenView.OnDeselected += OnDeselectUI;

            LoadGameView.OnSelected   += OnSelectUI;
            LoadGameView.OnDeselected += OnDeselectUI;

            tutorialView.OnDialogueHidden += OnTutorialDialogueHide;

            // Handlers are attached before the base class runs its own enable logic; OnDisable
            // detaches them in the same order.
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            DLCSlotsView.GetLeftMostDLCSlot().OnDLCSlotUpdate  -= OnDLCStateChanged;
            DLCSlotsView.GetRightMostDLCSlot().OnDLCSlotUpdate -= OnDLCStateChanged;

            OptionsView.OnSelected   -= OnSelectUI;
            OptionsView.OnDeselected -= OnDeselectUI;

            ExtrasView.OnSelected   -= OnSelectUI;
            ExtrasView.OnDeselected -= OnDeselectUI;

            CharCreateScreenView.OnSelected   -= OnSelectUI;
            CharCreateScreenView.OnDeselected -= OnDeselectUI;

            LoadGameView.OnSelected   -= OnSelectUI;
            LoadGameView.OnDeselected -= OnDeselectUI;

            tutorialView.OnDialogueHidden -= OnTutorialDialogueHide;

            base.OnDisable();
        }

        private void OnTutorialDialogueHide(DialogueView item)
        {
            OnTutorialModalHidden?.Invoke(item);
        }

        protected override void Start()
        {
            base.Start();
            SetVersionLabel();
            SetDefaultUISelected();
            SetVersionForDemo();
            // Read after the base Start so the flag reflects the input state at scene load.
            isJoystickPluggedWhenSceneLoaded = SettingsManager.Instance.IsJoystickPlugged();
        }

        /// <summary>
        /// Runs in the editor when inspector values change, keeping the label text current outside
        /// play mode.
        /// </summary>
        void OnValidate()
        {
            SetVersionLabel();
        }

        void SetVersionLabel()
        {
            // With an application version of "1.2" this gives "Version: 1.2"; in the demo,
            // SetVersionForDemo later replaces it with "Version: Demo.1.2".
            version.text = "Version: " + Application.version;
        }

        void SetVersionForDemo()
        {
            if (!GamebookManager.Instance.IsDemo())
            {
                return;
            }
            version.text = "Version: Demo." + Application.version;
        }

        protected override void Update()
        {
            // The prompt needs all five conditions: gamepad not preferred, gamepad connected, not
            // connected at load, prompt not yet shown, and no other modal open.
            if (!SettingsManager.Instance.IsJoystickPreferredInput &&
                SettingsManager.Instance.IsJoystickPlugged()       &&
                !isJoystickPluggedWhenSceneLoaded                  &&
                !isJoystickModalShown                              &&
                !ModalController.Instance.IsVisible())
            {
                // Set before showing the modal so later frames do not open it again; it is never
                // reset within this scene.
                isJoystickModalShown = true;
                ModalController.Instance.Choice("Gamepad detected! Please, confirm if you want to use it instead.", delegate
                {
                    SettingsManager.Instance.IsJoystickPreferredInput = true;
                    isJoystickPluggedWhenSceneLoaded                  = true;
                    // Reloading the menu scene applies the new input preference; both choices set
                    // the load flag so the prompt does not return.
                    ReloadScene();
                }, delegate { isJoystickPluggedWhenSceneLoaded = true; });
            }

            if (InputManager.GetButtonDown("Cancel"))
            {
                // While a stacked dialogue is visible, Cancel does nothing here.
                if (IsStackedDialogueVisible()) return;

                // Walking backwards closes the most recently added visible dialogue first, one per
                // Cancel press.
                for (int i = dialogues.Count - 1; i >= 0; i--)
                {
                    if (dialogues[i].isVisible)
                    {
                        // The character creation screen ignores Cancel until its animation ends,
                        // and this returns without closing anything.
                        if (dialogues[i] is CharacterCreationScreenView && !(dialogues[i] as CharacterCreationScreenView).HasAnimationEnded())
                        {
                            return;
                        }

                        dialogues[i].Hide();
                        return;
                    }
                }

                // Reached only when no listed dialogue is visible; confirming quits through the
                // same handler as the Quit button.
                ModalController.Instance.Choice("Êtes-vous sûr de vouloir quitter le jeu ?", OnQuitButtonClick, null);
            }
        }

        protected override void OnDialogueHide(DialogueView currentDialogue)
        {
            base.OnDialogueHide(currentDialogue);
            // Focus is restored only when the dialogue just hidden was the last visible one.
            if (GetVisibleDialoguesAmountExcept(currentDialogue) > 0)
            {
                return;
            }

            SetDefaultUISelected();
        }

        /// <summary>
        /// Counts visible dialogues other than the given one, so the one being hidden is left out
        /// whatever its visible flag says at this point; an empty list gives 0.
        /// </summary>
        private int GetVisibleDialoguesAmountExcept(DialogueView currentDialogue)
        {
            var result = 0;
            foreach (var dialogView in dialogues)
            {
                if (dialogView.Equals(currentDialogue) || !dialogView.isVisible)
                {
                    continue;
                }

                result++;
            }

            return result;
        }

        private void SetDefaultUISelected()
        {
            // Default selection matters only for gamepad input, so nothing changes for mouse or
            // keyboard.
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                return;
            }

            MainMenu.SetDefaultUISelected();
            OnDLCStateChanged();
        }

        private void OnDLCStateChanged()
        {
            // Links the main menu's right-hand navigation to the left-most DLC slot's active
            // button and the DLC panel back to the New Game button, then reselects the default
            // menu item.
            MainMenu.UpdateRightNav(DLCSlotsView.GetLeftMostDLCSlot().GetActiveDLCButton().gameObject);
            DLCSlotsView.UpdateNav(MainMenu.GetNewGameButton().gameObject);
            MainMenu.SetDefaultUISelected();
        }

        public void OnOptionsButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();
            ShowUIWindow(OptionsView);
        }

        public void OnLoadGameButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();
            ShowUIWindow(LoadGameView);
        }

        public void OnQuitButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();
            Application.Quit();
        }

        public void OnNewGameButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();
            CharCreateScreenView.Show();
            // Shown with a 2 second delay instead of the 0.6 second default.
            Hint("hint_character_creation", 2f);
        }

        public void OnExtrasButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();
            ShowUIWindow(ExtrasView);
        }

        public void OnResumeGameButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();
            // Uses the save marked for resuming; with none present it logs a warning and stays on
            // the menu.
            var gameSave = GameSaveManager.Instance.Storage.FindResumeSave();
            if (gameSave == null)
            {
                Debug.LogWarning("Trying to resume but there is no resume save present in the DB!");
                return;
            }

            LoadGame(gameSave.guid);
        }

        public void LoadGame(string id)
        {
            var gameSave = GameSaveManager.Instance.Storage.FindGameSaveByID(id);
            // A save whose ink version does not pass the check is refused with a modal, and the
            // current saved state is left unchanged.
            var isInkVersionValid = GamebookManager.Instance.IsGameSaveInkVersionValid(gameSave.inkVersion);
            if (!isInkVersionValid)
            {
                ModalController.Instance.Choice("Warning! The save data has been tampered with or corrupted due to a patch change. Please, start a new game!", null);
                return;
            }

            // The chosen save must be set as current before the story scene loads, which is the
            // scene that uses it.
            GameSaveManager.Instance.SetCurrentSavedState(gameSave);
            LoadStoryScene();
        }

        public void Hint(string id, float timeDelay = 0.6f)
        {
            tutorialView.HintDelayed(id, timeDelay);
        }

        public void LoadStoryScene(bool isInstantLoad = false)
        {
            // The default path loads the story scene through the normal transition; an instant
            // load uses the new game story loading transition instead.
            if (!isInstantLoad)
            {
                StartCoroutine(SceneTransition.LoadScene(Constants.STORY_SCENE));
            }
            else
            {
                StartCoroutine(SceneTransition.OnNewGameStoryLoading(3));
            }
        }

        public void FadeOutScene()
        {
            StartCoroutine(SceneTransition.FadeOutScene());
        }

        /// <summary>
        /// Reloads the menu scene; used after the player picks the gamepad so the menu is rebuilt
        /// with that input.
        /// </summary>
        public void ReloadScene()
        {
            StartCoroutine(SceneTransition.LoadScene(Constants.MENU_SCENE));
        }

        public bool IsSplashScreenEnded()
        {
            return SplashScreen.isFinished;
        }
    }
}
