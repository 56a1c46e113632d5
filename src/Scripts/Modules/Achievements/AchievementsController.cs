/*
 * Tracks unlocked achievements in two places: per-save AchievementsData entries and a global
 * record in LocalStorage, which is also forwarded to the GogAchievementsManager singleton when one
 * exists. Load adopts the save's data, creating an empty set when it is null. It then appends a
 * locked entry for each achievementDB achievement the save lacks, and re-unlocks globally every
 * entry the save marks unlocked. UnlockAchievement tries the global unlock first and only then
 * flags the save's entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [Serializable]
    public class AchievementEntity
    {
        /// <summary>
        /// Compared with achievementDB ids; FindAchievementByID returns the first entry whose id is
        /// equal.
        /// </summary>
        public string id;
        public bool isUnlocked;
    }

    [Serializable]
    public class AchievementsData
    {
        public List<AchievementEntity> achievements = new List<AchievementEntity>();
        public void AddElement(AchievementEntity ach)
        {
            achievements.Add(ach);
        }
    }

    public class AchievementsController : MonoBehaviour
    {
        public static AchievementsController Instance;
        /// <summary>
        /// Raised only the first time an id becomes unlocked in LocalStorage, with that id's
        /// achievementDB entry.
        /// </summary>
        public Action<Achievement> OnAchievementUpdated;
        [SerializeField] private AchievementList achievementDB;

        /// <summary>
        /// Starts empty, so lookups and unlocks before Load work on an empty list.
        /// </summary>
        AchievementsData achData = new AchievementsData
        {
            achievements = new List<AchievementEntity>()
        };

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        public void Load(GameSave gameSave)
        {
            // AchievementsData is a class, so the save's object itself is held, and later unlocks
            // change gameSave.achievementsData too.
            achData = gameSave.achievementsData;
            if (achData == null) InitAchievementsData();
            PopulateAchWithDefaultData();
            CheckForUnlockedAchievements();
        }

        public AchievementsData GetAchievementsData() {
            // Returns the live object, so callers that change it change this controller's state.
            return achData;
        }

        public void UpdateAchievementsData(AchievementsData achievementsData) {
            achData = achievementsData;
        }

        public void UnlockAchievement(string id)
        {
            UnlockGlobalAchievement(id);
            // An id missing from the save's list still unlocks globally but adds no entry here.
            if (IsExistingAchievement(id) == false) return;

            AchievementEntity ach = FindAchievementByID(id);
            ach.isUnlocked = true;
        }

        void InitAchievementsData()
        {
            achData = new AchievementsData
            {
                achievements = new List<AchievementEntity>()
            };
        }

        void CheckForUnlockedAchievements()
        {
            foreach (AchievementEntity ach in achData.achievements)
            {
                if (ach.isUnlocked)
                {
                    UnlockGlobalAchievement(ach.id);
                }
            }
        }

        void PopulateAchWithDefaultData()
        {
            // Ids already in the save are skipped, so repeated loads add no duplicates. Example:
            // DB {a, b, c} and a save with {a unlocked} become a unlocked, b and c locked.
            foreach (Achievement origAch in achievementDB.achievements)
            {
                if (IsExistingAchievement(origAch.id) == false)
                {
                    AddDefaultLockedAchievement(origAch.id);
                }
            }
        }

        AchievementEntity FindAchievementByID(string id)
        {
            AchievementEntity ach = null;
            // Returns null before any data exists, which IsExistingAchievement reads as missing.
            if (achData == null) return ach;

            foreach (AchievementEntity current in achData.achievements)
            {
                if (current.id.Equals(id))
                {
                    ach = current;
                    break;
                }
            }

            return ach;
        }

        bool IsExistingAchievement(string id)
        {
            return FindAchievementByID(id) != null;
        }

        void AddDefaultLockedAchievement(string id)
        {
            if (achData == null) return;

            AchievementEntity ach = new AchievementEntity
            {
                id = id,
                isUnlocked = false
            };
            achData.AddElement(ach);
        }

        private void UnlockGlobalAchievement(string id)
        {
            // Ids unknown to achievementDB are logged as a typo before any state changes.
            if (achievementDB.FindItemByID(id) == null) {
                Debug.LogError("Typo in achievement name: " + id);
                return;
            }

            if (LocalStorage.IsAchievementUnlocked(id) == false)
            {
                LocalStorage.UnlockAchievement(id);
                OnAchievementUpdated?.Invoke(achievementDB.FindItemByID(id));
            }

            // The platform call is made on every valid unlock, even when LocalStorage already had
            // the id.
            if (MonoSingleton<GogAchievementsManager>.Instance == null) return;

            MonoSingleton<GogAchievementsManager>.Instance.UnlockGOGAchievement(id);
        }
    }
}
