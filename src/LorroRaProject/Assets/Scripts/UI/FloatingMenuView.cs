/*
 * Runs the in-game pause menu: its buttons hand save, load, options and quit requests to
 * StoryController. Show sets which buttons are usable from ironman mode and whether a quick save
 * exists, relabels buttons for ironman and joystick, and picks the initially selected button.
 * Update re-applies save/load availability every frame in non-ironman games, disabling it while
 * the player moves. isQuickSaveExisting carries Show's quick-save check into Update, so quick load
 * stays off when there is no quick save.
 */
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;


namespace LorroRa
{
    public class FloatingMenuView : DialogueView
    {
        /// <summary>
        /// Stays null where no StoryController exists, as in the menu scene, and Update then skips
        /// its movement gating.
        /// </summary>
        PlayerController player;
        private bool isQuickSaveExisting = true;
        GamebookManager gm;

        public Button saveGameBtn;
        public Button loadGameBtn;
        public Button quickSave;
        public Button quickLoad;
        public Button quitBtn;
        public Button optionsBtn;

        protected override void Awake()
        {
            base.Awake();
            gm = MonoSingleton<GamebookManager>.Instance;

            //Don't initialize player ref within the menu scene
            if (StoryController.Instance != null)
            {
                player = PlayerController.Instance;
            }
        }

        void Start()
        {
            // On handheld devices the keyboard glyphs are stripped from the quick-action labels
            // once, at startup.
            if (MonoSingleton<SettingsManager>.Instance.IsHandheldDevice())
            {
                Text quickLoadText = quickLoad.GetComponentInChildren<Text>();
                Text quickSaveText = quickSave.GetComponentInChildren<Text>();
                quickLoadText.text = TextHelper.StripFromKeyboardGlyphs(quickLoadText.text);
                quickSaveText.text = TextHelper.StripFromKeyboardGlyphs(quickSaveText.text);
            }
        }

        public override void Show()
        {
            base.Show();

            // In ironman mode all save and load buttons are disabled, and quitting saves the game
            // (see OnMainScreenClick), which the label reflects.
            if (gm.IsIronman())
            {
                quickLoad.interactable = false;
                quickSave.interactable = false;
                saveGameBtn.interactable = false;
                loadGameBtn.interactable = false;
                quitBtn.GetComponentInChildren<Text>().text = "Sauver & Quitter".ToUpper();
            }
            else
            {
                quickSave.interactable = true;
                quickLoad.interactable = true;
                saveGameBtn.interactable = true;
                loadGameBtn.interactable = true;
                quitBtn.GetComponentInChildren<Text>().text = "Menu Principal".ToUpper();
            }

            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                quickLoad.GetComponentInChildren<Text>().text = "Charge rapide".ToUpper();
                quickSave.GetComponentInChildren<Text>().text = "Sauve rapide".ToUpper();
            }

            isQuickSaveExisting = true;
            // Without a quick save, quick load is disabled here, and the flag keeps Update from
            // re-enabling it.
            if (MonoSingleton<GameSaveManager>.Instance.Storage.FindQuickSave() == null)
            {
                isQuickSaveExisting = false;
                quickLoad.interactable = false;
            }

            // Ironman disables quickSave, so the options button is selected instead.
            SetDefaultSelectUI(gm.IsIronman() ? optionsBtn.gameObject : quickSave.gameObject);
            SelectUI();
        }

        public void OnLoadCampaignClick()
        {
            StoryController.Instance.OnShowLoadGameButtonClick();
        }

        public void OnSaveCampaignClick()
        {
            StoryController.Instance.OnShowSaveGameButtonClick();
        }

        public void OnOptionsClick()
        {
            StoryController.Instance.OnShowOptionsButtonClick();
        }

        public void OnMainScreenClick()
        {
            if (MonoSingleton<GamebookManager>.Instance.IsIronman())
            {
                StoryController.Instance.SaveIronmanGame();
            }

            StoryController.Instance.OnMainScreenButtonClick();
        }

        public void OnQuickSaveClick()
        {
            StoryController.Instance.QuickSave();

            // Closes the menu after a quick save only if it is still visible.
            if (isVisible)
                OnCloseButtonClick();
        }

        public void OnQuickLoadClick()
        {
            StoryController.Instance.QuickLoad();
        }

        protected override void Update()
        {
            base.Update();

            // Returns early in ironman mode, so the buttons disabled in Show stay disabled.
            if (gm.IsIronman())
                return;

            if (player == null)
                return;

            // Save and load are blocked while the player is moving. Once the player stops they are
            // re-enabled, and quick load only if a quick save existed when the menu was shown.
            if (player.state == PlayerController.State.IsMoving)
            {
                quickLoad.interactable = false;
                quickSave.interactable = false;
                saveGameBtn.interactable = false;
                loadGameBtn.interactable = false;
            }
            else
            {
                if (isQuickSaveExisting)
                    quickLoad.interactable = true;

                quickSave.interactable = true;
                saveGameBtn.interactable = true;
                loadGameBtn.interactable = true;
            }
        }
    }
}
