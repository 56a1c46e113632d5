/*
 * Wraps PlayerPrefs in typed properties, each with its own key and a default used when nothing is
 * stored. Booleans go through GetBool and SetBool as the integers 1 and 0. Achievements are one
 * key each, built from a prefix and the id. Shown tips live in a single string joined by a
 * separator. DeleteAll removes only the last active knot key, so every other value here outlives a
 * new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Preferences and global progress kept on this machine (PlayerPrefs): display settings, unlocked achievements,
    /// tips already shown, HUD toggles and the last active knot of the current playthrough.
    /// </summary>
    public static class LocalStorage
    {
        /// <summary>
        /// An achievement's key is this prefix plus its id, e.g. id "boss" gives
        /// "achievement_boss".
        /// </summary>
        private const string AchievementPrefix = "achievement_";
        private const string TipsShownKey = "TipsShown";
        private const string LastActiveKnotIDKey = "LastActiveKnotID";
        /// <summary>
        /// Tip ids are stored joined by this character, so an id that contains it is read back as
        /// separate ids.
        /// </summary>
        private const char TipsSeparator = ';';

        #region Display and performance

        // -1: no resolution stored yet (OptionsView keeps the current one)
        public static int ResolutionIndex
        {
            get { return PlayerPrefs.GetInt("ResolutionIndex", -1); }
            set { PlayerPrefs.SetInt("ResolutionIndex", value); }
        }

        public static int DisplayModeIndex
        {
            get { return PlayerPrefs.GetInt("DisplayModeIndex", 0); }
            set { PlayerPrefs.SetInt("DisplayModeIndex", value); }
        }

        // (index + 1) * 30 fps; the defaults below are those of Settings (targetVrameRate, vSync, cursor)
        public static int TargetFrameRateIndex
        {
            // The default 1 gives (1 + 1) * 30 = 60 fps under the formula above.
            get { return PlayerPrefs.GetInt("TargetFrameRateIndex", 1); }
            set { PlayerPrefs.SetInt("TargetFrameRateIndex", value); }
        }

        public static bool IsVsync
        {
            get { return GetBool("IsVsync", false); }
            set { SetBool("IsVsync", value); }
        }

        public static bool IsCursorVisible
        {
            get { return GetBool("IsCursorVisible", true); }
            set { SetBool("IsCursorVisible", value); }
        }

        public static bool IsLargeUIEnabled
        {
            get { return GetBool("IsLargeUIEnabled", false); }
            set { SetBool("IsLargeUIEnabled", value); }
        }

        #endregion

        #region HUD toggles

        public static bool IsJoystickSidebarVisible
        {
            get { return GetBool("IsJoystickSidebarVisible", true); }
            set { SetBool("IsJoystickSidebarVisible", value); }
        }

        public static bool IsBestiaryCurrentPlaythroughVisible
        {
            get { return GetBool("IsBestiaryCurrentPlaythroughVisible", false); }
            set { SetBool("IsBestiaryCurrentPlaythroughVisible", value); }
        }

        public static bool objectivesEasyToggle
        {
            get { return GetBool("objectivesEasyToggle", false); }
            set { SetBool("objectivesEasyToggle", value); }
        }

        public static bool objectivesAdeptToggle
        {
            get { return GetBool("objectivesAdeptToggle", false); }
            set { SetBool("objectivesAdeptToggle", value); }
        }

        public static bool objectivesMasterToggle
        {
            get { return GetBool("objectivesMasterToggle", false); }
            set { SetBool("objectivesMasterToggle", value); }
        }

        public static bool objectivesFirstTimeToggle
        {
            get { return GetBool("objectivesFirstTimeToggle", false); }
            set { SetBool("objectivesFirstTimeToggle", value); }
        }

        #endregion

        #region Achievements

        public static bool IsAchievementUnlocked(string id)
        {
            return GetBool(AchievementPrefix + id, false);
        }

        /// <summary>
        /// Stores true only; nothing here locks an achievement again.
        /// </summary>
        public static void UnlockAchievement(string id)
        {
            SetBool(AchievementPrefix + id, true);
        }

        #endregion

        #region Tips

        public static bool IsTipShown(string id)
        {
            // Reads and splits the stored string on every call; nothing is cached.
            return GetShownTips().Contains(id);
        }

        public static void SetTip(string id)
        {
            List<string> tips = GetShownTips();
            // If the id is already listed, this returns without writing, so the stored string
            // holds each id once.
            if (tips.Contains(id))
                return;

            tips.Add(id);
            // Rewrites the whole list, e.g. stored "a;b" plus id "c" becomes "a;b;c".
            PlayerPrefs.SetString(TipsShownKey, string.Join(TipsSeparator.ToString(), tips));
        }

        public static void DeleteTipsData()
        {
            // Afterwards IsTipShown is false for every id.
            PlayerPrefs.DeleteKey(TipsShownKey);
        }

        private static List<string> GetShownTips()
        {
            // RemoveEmptyEntries turns a missing or empty value into an empty list instead of one
            // empty id.
            return new List<string>(PlayerPrefs.GetString(TipsShownKey, "").Split(new[] { TipsSeparator }, StringSplitOptions.RemoveEmptyEntries));
        }

        #endregion

        #region Playthrough

        public static string LastActiveKnotID
        {
            get { return PlayerPrefs.GetString(LastActiveKnotIDKey, ""); }
            // A null value is stored as the empty string, which is also the getter's default.
            set { PlayerPrefs.SetString(LastActiveKnotIDKey, value ?? ""); }
        }

        // Clears the playthrough's data only: a new game and LoadGame (after AchievementsController.Load restored the unlocks) keep achievements, tips and preferences.
        public static void DeleteAll()
        {
            PlayerPrefs.DeleteKey(LastActiveKnotIDKey);
        }

        #endregion

        private static bool GetBool(string key, bool defaultValue)
        {
            // Only a stored 1 reads as true; any other stored integer, e.g. 2, reads as false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        private static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
