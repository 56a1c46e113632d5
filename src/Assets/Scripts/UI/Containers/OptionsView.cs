/*
 * Drives an options dialog whose tabs hold audio, text, display and general settings, copying
 * values between its widgets and two stores: the SettingsManager's Settings object for audio and
 * text options, and LocalStorage for display mode, resolution, cursor, vsync, frame rate and large
 * UI. Start reads both stores and the current screen into the widgets. The Apply button writes
 * them back, applies vsync and frame rate at once, and starts a coroutine that changes display
 * mode, then resolution. When the display changed, a modal asks whether to keep it while Update
 * runs a countdown in the timer field. Approving stores the new indices; a timeout or a refusal
 * reloads the stored indices and reapplies them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LorroRa{
        /*
            DEPENDENCES:

            - SoundManager
            - ModalController
            - DialogueView
       */

    

    public class OptionsView : DialogueView
    {

        /// <summary>
        /// Parallel arrays: tabs[i] switches tabContainers[i]. Each container needs a CanvasGroup
        /// because tabs are shown and hidden through its alpha. Tabs 2 and 3 are hidden on handheld
        /// devices.
        /// </summary>
        [Header("Tabs")]
        public Toggle[] tabs;
        public GameObject[] tabContainers;

        [Header("AUDIO")]
        public Toggle music;
        public Slider musicVolume;
        public Toggle sound;
        public Slider soundVolume;
        
        [Header("VISUAL")]
        public SelectorLoopView fontSize;
        public SelectorLoopView lineHeight;
        public SelectorLoopView fontSizeUI;
        public SelectorLoopView resolution;
        public SelectorLoopView displayMode;
        /// <summary>
        /// Filled from Screen.resolutions in Start. The resolution selector's value indexes into
        /// this array, so it must be filled before RefreshResolutionsView or SetResolution run.
        /// </summary>
        Resolution[] resolutions;



        [Header("GENERAL")]
        public Toggle vSync;
        public Slider targetFrameRate;

        public CanvasGroup cursorSegment;
        public Toggle cursor;
        
        public CanvasGroup largeUISegment;
        public Toggle largeUI;
        public Text largeUIWarning;

        [Header("Defauly UI")]
        public Button defaultBtn;
        public Image defaultJoyBtn;

        /// <summary>
        /// Seconds the keep-display-settings prompt waits before reverting. timer is -1 while no
        /// countdown runs and counts up from 0 once StartTimer is called.
        /// </summary>
        const float waitTime = 7;
        float timer;
        bool _isHandheldDevice;

        /// <summary>
        /// The display mode selector's value indexes this list: 0 is full screen window, 1 is
        /// maximized window, 2 is exclusive full screen.
        /// </summary>
        private static List<FullScreenMode> fullScreenModes = new List<FullScreenMode>()
        {
            FullScreenMode.FullScreenWindow,
            FullScreenMode.MaximizedWindow,
            FullScreenMode.ExclusiveFullScreen
        };

        Settings _settings;
        

        protected override void Awake()
        {
            base.Awake();
            ResetTimer();
        }

        /// <summary>
        /// Order matters here. Resolutions must be loaded before the resolution selector is filled.
        /// The two Refresh calls write the current screen's resolution and mode into LocalStorage
        /// before StorageToUIDisplay reads them back into the selectors.
        /// </summary>
        void Start()
        {
            _settings =SettingsManager.Instance.Settings;
            _isHandheldDevice = SettingsManager.Instance.IsHandheldDevice();
            GetAvailableScreenResolutions();
            RefreshResolutionsView();
            RefreshDisplayModeView();
            StorageToUI();
            StorageToUIDisplay();
            StorageToUILocalPreferences();
            SetTabActive(tabs[0]);
            SetHandheldVGeneralSettingsActive();
        }

        public override void Show()
        {
            base.Show();
            // The corruption warning appears once per flagged file, because the flag is cleared
            // right after the modal opens.
            if (SettingsManager.Instance.IsFileCorrupted)
            {
                ModalController.Instance.Choice("Warning! Settings file is corrupted! Reverting to default values.", null);
                SettingsManager.Instance.IsFileCorrupted = false;
            }
            // Puts the selection on the tab that is on, so joystick navigation starts there.
            SetDefaultSelectUI(GetDefaultSelectUI());
            SelectUI();
        }

        public void OnTabButtonClick(GameObject clickedTab)
        {

            var toggle = clickedTab.GetComponent<Toggle>();
            // Ignores clicks that leave the toggle off, so only the tab being turned on plays the
            // sound and switches.
            if (!toggle.isOn)
            {
                return;
            }
            SoundManager.Instance.PlayBtnClick();
            SetTabActive(clickedTab.GetComponent<Toggle>());
        }

        public void OnTabButtonSelect(GameObject clickedTab)
        {
            // Switching tabs on selection is only for joystick use; with a mouse, tabs switch on
            // click.
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                return;
            }

            Toggle toggle = clickedTab.GetComponent<Toggle>();

            // SetTabActive makes the active tab non-interactable in mouse mode, and a tab left
            // that way does not switch on selection.
            if (!toggle.interactable)
            {
                return;
            }
            
            SetTabActive(clickedTab.GetComponent<Toggle>());
        }

        public void OnApplyButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();

            // Audio and text settings, then local preferences, are stored before the display
            // coroutine starts. Passing true makes the coroutine ask whether to keep any display
            // change.
            UIToStorage();
            UIToStorageLocalPreferences();
            StartCoroutine(ApplyDisplaySettings(true));


        }

        public void OnDefaultButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();
            // Only the fields handled by StorageToUI are refreshed, so the display and general
            // widgets keep showing their current values.
            SettingsManager.Instance.Settings = SettingsManager.Instance.SettingsDefault;
            _settings = SettingsManager.Instance.Settings;
            StorageToUI();
        }

        /// <summary>
        /// Both default buttons are hidden first and shown again only for tabs 0 and 1; for any
        /// other index they stay hidden.
        /// </summary>
        void SetDefaultButtonActive(int index)
        {
            defaultBtn.gameObject.SetActive(false);
            defaultJoyBtn.gameObject.SetActive(false);

            if(index == 0 || index == 1)
            {
                defaultBtn.gameObject.SetActive(true);
                defaultJoyBtn.gameObject.SetActive(true);
            }
            
        }
  
        //DEFAULT SELECT UI

        Toggle GetActiveTab()
        {
        
            // Falls back to the first tab when no toggle is on; otherwise returns the first tab
            // that is on.
            Toggle result = tabs[0];
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].isOn)
                {
                    result = tabs[i];
                    break;
                }
            }
            return result;
        }

        GameObject GetDefaultSelectUI()
        {
            return GetActiveTab().gameObject;
        }

        //TABS

        void SetTabActive(Toggle tab)
        {
            // When the given tab is in the array, this leaves exactly one tab on with its
            // container at alpha 1, and every other container at alpha 0. Containers stay active
            // while hidden; they are only faded.
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].gameObject.Equals(tab.gameObject))
                {
                    tabs[i].isOn = true;
                    // With a mouse, the active tab is made non-interactable so clicking it again
                    // cannot turn it off, and the other tabs are made clickable. Under joystick
                    // use, interactability is left as it is.
                    if (!SettingsManager.Instance.IsJoystickActive())
                    {
                        tabs[i].interactable = false;
                    }
                    
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 1;
                    SetDefaultButtonActive(i);
                }
                else
                {
                    tabs[i].isOn = false;
                    if (!SettingsManager.Instance.IsJoystickActive())
                    {
                        tabs[i].interactable = true;
                    }
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 0;
                }
            }
        }

        /// <summary>
        /// Handheld devices hide tabs 2 and 3 and show the cursor option, which other devices hide.
        /// </summary>
        void SetHandheldVGeneralSettingsActive(){

            tabs[2].gameObject.SetActive(!_isHandheldDevice);
            tabs[3].gameObject.SetActive(!_isHandheldDevice);
            cursorSegment.gameObject.SetActive(_isHandheldDevice);
        }

        //SAVE SETTINGS

        void UIToStorage()
        {
            // fontSizeUI's value is stored in fontStyleValue, and StorageToUI reads it back the
            // same way.
            _settings.musicValue = music.isOn;
            _settings.soundValue = sound.isOn;
            _settings.musicVolume = musicVolume.value;
            _settings.soundVolume = soundVolume.value;

            _settings.fontSizeValue = fontSize.value;
            _settings.lineHeightValue = lineHeight.value;
            _settings.fontStyleValue = fontSizeUI.value;
        
            // Writes the edited object back through the SettingsManager property.
            SettingsManager.Instance.Settings = _settings;
        }
    
        void StorageToUI()
        {
            music.isOn = _settings.musicValue;
            sound.isOn = _settings.soundValue;
            musicVolume.value = _settings.musicVolume;
            soundVolume.value = _settings.soundVolume;

            fontSize.value = _settings.fontSizeValue;
            fontSize.RefreshShownValue();

            lineHeight.value = _settings.lineHeightValue;
            lineHeight.RefreshShownValue();

            fontSizeUI.value = _settings.fontStyleValue;
            fontSizeUI.RefreshShownValue();
        }

        void StorageToUIDisplay(){
            // Values come from LocalStorage. A negative ResolutionIndex leaves the resolution
            // selector unchanged.
            displayMode.value = LocalStorage.DisplayModeIndex;
            displayMode.RefreshShownValue();

            if (LocalStorage.ResolutionIndex >= 0){
                resolution.value = LocalStorage.ResolutionIndex;
                resolution.RefreshShownValue();
            }
        }

        void StorageToUILocalPreferences(){
            largeUI.isOn = LocalStorage.IsLargeUIEnabled;

            cursor.isOn = LocalStorage.IsCursorVisible;
            vSync.isOn = LocalStorage.IsVsync;
            targetFrameRate.value = LocalStorage.TargetFrameRateIndex;

        }

        void UIToStorageLocalPreferences(){
            // The previous large UI value is captured before anything is written, so a change of
            // the toggle can be detected below.
            var isLargeUIEnabled = LocalStorage.IsLargeUIEnabled;
            LocalStorage.IsCursorVisible = cursor.isOn;
            
            LocalStorage.IsVsync = vSync.isOn;
            LocalStorage.TargetFrameRateIndex = (int)targetFrameRate.value;
    
            // Vsync and frame rate take effect immediately, unlike the large UI option.
            SetVsyncSettings(vSync.isOn);
            SetFrameRateSettings(targetFrameRate.value);

            //Warning message
            if(largeUI.isOn != isLargeUIEnabled)
            {
                // The new large UI value is stored only if the player confirms, and the game then
                // quits. Declining leaves LocalStorage unchanged while the toggle keeps its new
                // state.
                ModalController.Instance.Choice("Un redémarrage du jeu est nécessaire pour que vos modifications prennent effet. Êtes-vous sûr de vouloir quitter maintenant ?", () => {
                    LocalStorage.IsLargeUIEnabled = largeUI.isOn;
                    Application.Quit();
                    
                }, null);
            }
        }

       

        //DISPLAY

        IEnumerator ApplyDisplaySettings(bool showRevertWindow = false)
        {
            // On handheld devices, display changes are skipped entirely.
            if (_isHandheldDevice)
            {
                yield break;
            }

            var isDisplaySettingUpdated = false; 

            //wait that modalController applies changes
            yield return new WaitForSeconds(0.01f);

            // Display mode is applied before resolution because SetResolution passes on the
            // current Screen.fullScreenMode.
            if (IsDisplayModeUpdated())
            {
                SetDisplayMode();
                isDisplaySettingUpdated = true;
            }     

            yield return new WaitForSeconds(0.01f);

            if (IsResolutionUpdated(resolution.value))
            {
                SetResolution(resolution.value);
                isDisplaySettingUpdated = true;
            }

            yield return new WaitForSeconds(0.01f);

            // The keep-or-revert prompt appears only when it was asked for and the mode or
            // resolution actually changed. Reverting passes false, so it never prompts again.
            if (showRevertWindow & isDisplaySettingUpdated)
            {
                // The 7 shown here matches waitTime. Update rewrites this text every frame while
                // the countdown runs.
                ModalController.Instance.Choice("Voulez-vous conserver ces paramètres d'affichage ? Retour dans... <color=white>7</color> secondes", ApproveDisplaySettings, RevertDisplaySettings);
                StartTimer();
            }
        
        }

        void StartTimer()
        {
            timer = 0;
        }

        void ResetTimer()
        {
            timer = -1;
        }

        void RevertDisplaySettings()
        {
            ResetTimer();
            // Reverting reloads the selectors from the indices last stored in LocalStorage, then
            // reapplies them without a prompt.
            StorageToUIDisplay();
            StartCoroutine(ApplyDisplaySettings());
            
        }

        void ApproveDisplaySettings()
        {
            ResetTimer();
            // Only approval persists the new display indices; until then LocalStorage holds the
            // previous ones.
            LocalStorage.DisplayModeIndex = displayMode.value;
            LocalStorage.ResolutionIndex = resolution.value;

        }


        bool IsDisplayModeUpdated()
        {
            // True when the screen's mode differs from the mode the selector points to.
            return Screen.fullScreenMode != fullScreenModes[displayMode.value];
        }

        void SetDisplayMode()
        {
            Screen.fullScreenMode = fullScreenModes[displayMode.value];
        }

        void SetQualitySettings(int qualityIndex)
        {
            QualitySettings.SetQualityLevel(qualityIndex);
        }

        void SetVsyncSettings(bool vsyncValue)
        {
            QualitySettings.vSyncCount = vsyncValue ? 1 : 0;
        }

        void SetFrameRateSettings(float frameRateIndex)
        {
            // Maps the slider index to a target in steps of 30: index 0 gives 30, 1 gives 60, 2
            // gives 90.
            Application.targetFrameRate = ((int)frameRateIndex + 1) * 30;
        }

        bool IsResolutionUpdated(int resolutionIndex)
        {
            return resolutionIndex != GetCurrentResolutionIndex();
        }

        void SetResolution(int resolutionIndex)
        {
            Resolution resolution = resolutions[resolutionIndex];
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);
        }

        /// <summary>
        /// Stores the index of the current screen mode in LocalStorage. A mode that is not in
        /// fullScreenModes leaves the stored index as it was.
        /// </summary>
        void RefreshDisplayModeView()
        {
            for (int i = 0; i < fullScreenModes.Count; i++)
                if (Screen.fullScreenMode == fullScreenModes[i])
                {
                    LocalStorage.DisplayModeIndex = i;
                    return;
                }
        }

        void RefreshResolutionsView()
        {
            // Each resolution's ToString text becomes a selector option, in the same order as the
            // resolutions array. The current resolution is then selected and stored.
            string[] options = new string[resolutions.Length];
            for (int i = 0; i < resolutions.Length; i++)
            {
                options[i] = resolutions[i].ToString();
            }

            resolution.SetSelectorOptions(options);
            resolution.value = GetCurrentResolutionIndex();
            resolution.RefreshShownValue();
            LocalStorage.ResolutionIndex = resolution.value;
        }
    

        /// <summary>
        /// Matches only width and height, so the last entry with the screen's size wins, for
        /// example when several refresh rates share one size. Returns 0 when nothing matches.
        /// </summary>
        int GetCurrentResolutionIndex()
        {
            int result = 0;
            for (int i = 0; i < resolutions.Length; i++)
            {
                if (Screen.width == resolutions[i].width &&
                    Screen.height == resolutions[i].height )
                {
                    result = i;
                }
            }

            return result;
        }

        void GetAvailableScreenResolutions()
        {
            resolutions = Screen.resolutions;
        }
        protected override void Update()
        {
            base.Update();
            // While the countdown runs, the remaining whole seconds are shown: at timer 2.4 the
            // text reads 7 - 2 = 5.
            if (timer >= 0 && timer <= waitTime)
            {
                timer += Time.deltaTime;
                ModalController.Instance.SetChoiceText("Voulez-vous conserver ces paramètres d'affichage ? Retour dans... <color=white>" + (waitTime - ((int)timer)).ToString() + "</color> secondes");
            }

            // When the countdown ends, the prompt is closed and the display settings revert as if
            // the player had refused.
            if (timer >= waitTime)
            {
                ModalController.Instance.Hide();
                RevertDisplaySettings();
                ResetTimer();
            }
      
            // The countdown above runs even while this view is hidden. The joystick shortcuts
            // below need the view to be visible and no modal to be open.
            if (!isVisible)
            {
                return;
            }
            if (ModalController.Instance.IsVisible())
            {
                return;
            }
            
            // Joystick X resets to defaults and Y applies, with at most one action per frame.
            if (InputManager.GetButtonDown("JoystickX"))
            {
                OnDefaultButtonClick();
                return;
            }
            
            if (InputManager.GetButtonDown("JoystickY"))
            {
                OnApplyButtonClick();
                return;
            }
        }
    }

    

}
