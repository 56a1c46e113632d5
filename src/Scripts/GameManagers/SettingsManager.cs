/*
 * Holds the player's Settings object, loads it from the "settings" file in Awake, and writes it
 * back each time the Settings property is assigned and again in OnDestroy. Subscribers to
 * OnSettingsUpdated are notified on every assignment and once in Start, so they get the loaded
 * values on startup. The manager also answers display and input queries: whether a joystick is
 * plugged in, which controller brand it is (from its name), large UI and font size thresholds, and
 * vsync and frame rate taken from LocalStorage.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorroRa
{
    /// <summary>
    /// Field initializers are the defaults used on first run or when the file cannot be read.
    /// </summary>
    [Serializable]
    public class Settings
    {
        public bool musicValue = true;
        public float musicVolume = .35f;
        public bool soundValue = true;
        public float soundVolume = .6f;
        public int fontStyleValue;
        public int fontSizeValue = 1;
        public int lineHeightValue = 1;
        public int difficultyValue = 1;
        public bool vSync = false;
        public bool cursor = true;
        public int targetVrameRate = 1;
    }

    public class SettingsManager : MonoSingleton<SettingsManager>
    {
        private Settings _settings = null;

        /// <summary>
        /// Only assigning the property notifies subscribers and saves; changing fields on the
        /// returned object does neither until the next assignment or until the object is destroyed.
        /// </summary>
        public Settings Settings
        {
            get
            {
                return _settings;
            }

            set
            {
                _settings = value;
                OnSettingsUpdated?.Invoke();
                SaveSettings();
            }

        }

        public Settings SettingsDefault { get { return new Settings(); } }

        public bool IsFileCorrupted { get; set; }
        public bool IsJoystickPreferredInput { get; set; }

        public bool TestJoystickDebug = false;
        public bool TestLargeUI = false;

        public Action OnSettingsUpdated;

        protected override void Awake()
        {
            base.Awake();

            // If Load throws, this fresh default object stays in place and the file is flagged as
            // corrupted but not overwritten; only a null result takes the save branch below.
            _settings = new Settings();

            try
            {
                _settings = FileManager.Load<Settings>("settings");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                IsFileCorrupted = true;
            }

            if(_settings == null)
            {
                _settings = SettingsDefault;
                SaveSettings();
            }
        }

        private void Start()
        {
            OnSettingsUpdated?.Invoke();

            UpdateQualitySettingsNintendo();
            UpdateQualitySettings();
        }

        private void OnDestroy()
        {
            FileManager.Save(_settings, "settings");
        }

        /// <summary>
        /// Every frame, while a joystick is the preferred input but none is detected outside build
        /// index 0, a modal is shown; the visibility check keeps it from opening again every frame.
        /// </summary>
        private void Update()
        {
            if(IsJoystickPreferredInput)
            {
                if (!IsJoystickPlugged())
                {
                    if (!SceneManager.GetActiveScene().buildIndex.Equals(0))
                    {
                        if (!ModalController.Instance.IsVisible())
                            ModalController.Instance.Choice("The active controller has been disconnected, please reconnect to continue.", null);
                    }
                }
            }
        }

        void SaveSettings()
        {
            FileManager.Save(_settings, "settings");
        }

        public void UpdateQualitySettingsNintendo()
        {
        }

        /// <summary>
        /// Combat turns vsync off and fixes 60 fps; otherwise vsync comes from LocalStorage and the
        /// frame rate is (index + 1) * 30, so index 0 gives 30, 1 gives 60 and 3 gives 120.
        /// </summary>
        public void UpdateQualitySettings(bool isCombat = false)
        {            
            if (isCombat)
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 60;
            }
            else
            {
                QualitySettings.vSyncCount = LocalStorage.IsVsync ? 1 : 0;
                Application.targetFrameRate = (LocalStorage.TargetFrameRateIndex + 1) * 30;
            }
        }

        /// <summary>
        /// Returns 1 for handheld or large UI and 0 otherwise.
        /// </summary>
        public int GetDeviceTypeIndex()
        {
            if (IsHandheldDevice() || IsLargeUI())
                return 1;

            return 0;
        }

        /// <summary>
        /// The checks run in order: debug flag, then handheld, then the stored preference; since
        /// IsHandheldDevice returns false, only the first and last can decide the result.
        /// </summary>
        public bool IsLargeUI()
        {
            if (TestLargeUI)
                return true;

            if (IsHandheldDevice())
                return true;

            return LocalStorage.IsLargeUIEnabled;
        }

        public bool IsHandheldDevice()
        {
            _ = SteamManager.Initialized;
            return false;
        }

        public bool IsNintendoSwitch()
        {
            return false;
        }

        public bool IsJoystickPlugged()
        {
            string[] joystickNames = Input.GetJoystickNames();

            // Check if array is not empty and the last index is not empty ( weird bug on Windows )
            if (joystickNames.Length != 0 && !joystickNames[joystickNames.Length - 1].Equals(string.Empty))
                return true;

            return false;
        }

        public bool IsJoystickActive()
        {
            if (TestJoystickDebug)
                return true;

            return IsJoystickPlugged() && IsJoystickPreferredInput;
        }

        /// <summary>
        /// Reads the first joystick name, while IsJoystickPlugged checks the last one, and matches
        /// it by case-insensitive substring; for example, "Xbox Wireless Controller" gives Xbox,
        /// and any unmatched name gives Other.
        /// </summary>
        public ControllerTypeConnected GetControllerType()
        {
            if (!IsJoystickActive())
                return ControllerTypeConnected.Other;

            string controller = Input.GetJoystickNames()[0];
            
            if (controller.ToLower().Contains("xbox"))
                return ControllerTypeConnected.Xbox;

            if (controller.ToLower().Contains("playstation"))
                return ControllerTypeConnected.Playstation;

            return ControllerTypeConnected.Other;
        }
        
        public bool IsFontAboveLarge()
        {
            // Casts the stored integer to FontSize; true only for Larger or ExtraLarge.
            FontSize fontSize = (FontSize)Settings.fontSizeValue;

            if (fontSize == FontSize.Larger || fontSize == FontSize.ExtraLarge)
                return true;
            else
                return false;
        }

        public bool IsUIFontAboveLarge()
        {
            // Reads fontStyleValue as a FontSizeUI; true for Large or Medium.
            FontSizeUI fontSizeUI = (FontSizeUI)Settings.fontStyleValue;

            if (fontSizeUI == FontSizeUI.Large || fontSizeUI == FontSizeUI.Medium)
                return true;
            else
                return false;
        }
    }

}
