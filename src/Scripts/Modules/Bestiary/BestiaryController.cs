/*
 * Lists the enemies that can be met, overall and per world-map area, and reports which of them the
 * player has defeated. Awake fetches unique enemies per area from the encounters list, drops areas
 * whose DLC is absent, then loads a global name set from the "Bestiary" file. Each query merges
 * the current game's defeated names into that global set, which is written back on every story
 * scene transition. Results are filtered through the enemy lists, so names from removed areas
 * never count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [Serializable]
    public class BestiaryData
    {
        /// <summary>
        /// Enemy titles as stored in the file; order does not matter because they are loaded into a
        /// HashSet.
        /// </summary>
        public List<string> enemyNames;
    }

    public class BestiaryController : MonoBehaviour
    {
        public static BestiaryController Instance;
        [SerializeField] private CombatEncountersList _encountersList;

        public CombatEncountersList EncountersList => _encountersList;

        /// <summary>
        /// Enemies from every area, as returned for WorldmapArea.None; trimmed in Awake for absent
        /// DLC.
        /// </summary>
        private List<UnitData> enemies;
        private List<UnitData> isleOfDruidsEnemies;
        private List<UnitData> sokaranEnemies;
        private List<UnitData> golnirEnemies;
        private List<UnitData> violetOceanEnemies;
        private List<UnitData> greatSteppesEnemies;
        private List<UnitData> uttakuEnemies;
        private List<UnitData> akatsuraiEnemies;
        private List<UnitData> ankonKonuEnemies;
        private List<UnitData> castleOfLostSoulsEnemies;

        /// <summary>
        /// Titles from the Bestiary file plus every local name merged in by GetDefeatedEnemyNames;
        /// it only grows while running.
        /// </summary>
        private HashSet<string> globalDefeatedEnemyNames;

        private void Awake()
        {
            if (Instance == null) Instance = this;
            else if (Instance != this) Destroy(gameObject);

            enemies = EncountersList.GetUniqueEnemies(WorldmapArea.None);

            isleOfDruidsEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.IsleOfDruids);
            sokaranEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.Sokara);
            golnirEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.Golnir);
            greatSteppesEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.TheGreatSteppes);
            akatsuraiEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.Akatsurai);
            uttakuEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.Uttaku);
            violetOceanEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.VioletOcean);
            ankonKonuEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.AnkonKonu);
            castleOfLostSoulsEnemies = EncountersList.GetUniqueEnemies(WorldmapArea.CastleOfLostSouls);

            // The Akatsurai, Violet Ocean and Ankon Konu lists are dropped together only when
            // neither the Akatsurai nor the Violet Ocean DLC is present, so owning either keeps
            // all three. Removal from enemies comes before Clear because RemoveAll tests
            // membership in the area lists.
            if (!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC() && !MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC()) {
                enemies.RemoveAll(e => akatsuraiEnemies.Contains(e));
                akatsuraiEnemies.Clear();
                enemies.RemoveAll(e => violetOceanEnemies.Contains(e) || ankonKonuEnemies.Contains(e));
                violetOceanEnemies.Clear();
                ankonKonuEnemies.Clear();
            }
            
            // The Castle of Lost Souls enemies have their own DLC check.
            if (!MonoSingleton<GamebookManager>.Instance.IsCastleOfLostSoulsDLC()) {
                enemies.RemoveAll(e => castleOfLostSoulsEnemies.Contains(e));
                castleOfLostSoulsEnemies.Clear();
            }
            
            // Loaded in Awake so the set exists before any query made from another object's Start.
            LoadGlobalDefeatedEnemies();
        }

        private void Start()
        {
            // Saving is wired only when a StoryController exists at Start; otherwise this class
            // never writes the merged set.
            if (StoryController.Instance != null)
                StoryController.Instance.OnSceneTransition += SaveGlobalDefeatedEnemies;
        }

        private void OnDisable()
        {
            if (StoryController.Instance != null)
                StoryController.Instance.OnSceneTransition -= SaveGlobalDefeatedEnemies;
        }

        private void LoadGlobalDefeatedEnemies()
        {
            BestiaryData data = LoadBestiary();
            if (data != null)
            {
                globalDefeatedEnemyNames = new HashSet<string>(data.enemyNames);
            }
            else
            {
                // When LoadBestiary returns null, counting starts from an empty set.
                globalDefeatedEnemyNames = new HashSet<string>();
            }
        }

        private void SaveGlobalDefeatedEnemies()
        {
            BestiaryData data = new BestiaryData
            {
                enemyNames = new List<string>(globalDefeatedEnemyNames)
            };
            StoreBestiary(data);
        }

        public HashSet<string> GetDefeatedEnemyNames(WorldmapArea worldmapArea = WorldmapArea.None, bool includeGlobal = false)
        {
            // Names defeated in the current game, as the encounters list reports them for the
            // GamebookManager state.
            HashSet<string> localDefeatedEnemyNames = EncountersList.GetDefeatedEnemyNames(MonoSingleton<GamebookManager>.Instance);
            // Merged on every call, so the global set picks up new victories even when
            // includeGlobal is false.
            globalDefeatedEnemyNames.UnionWith(localDefeatedEnemyNames);

            // Example: local {Wolf} and file {Troll}; false tests against {Wolf}, true against
            // {Wolf, Troll}.
            HashSet<string> defeatedEnemyNames = includeGlobal ? globalDefeatedEnemyNames : localDefeatedEnemyNames;
            // None means all enemies; any other value selects that area's list.
            List<UnitData> enemies = worldmapArea == WorldmapArea.None ? this.enemies : GetAreaEnemies(worldmapArea);
            
            // Only titles also in the chosen enemy list come back. Example: area Sokara, defeated
            // {Wolf, Troll}, Sokara list holding Troll gives {Troll}.
            return new HashSet<string>(
                enemies
                    .Where(enemy => defeatedEnemyNames.Contains(enemy.title))
                    .Select(enemy => enemy.title)
            );
        }

        public int GetDefeatedEnemiesCounter(bool includeGlobal = false)
        {
            // Counts across all areas left after DLC trimming.
            return GetDefeatedEnemyNames(WorldmapArea.None, includeGlobal).Count;
        }

        public List<UnitData> GetEnemies()
        {
            // Returns the live list, so callers' changes affect later queries.
            return enemies;
        }

        public List<UnitData> GetAreaEnemies(WorldmapArea area)
        {
            switch (area)
            {
                case WorldmapArea.IsleOfDruids:
                    return isleOfDruidsEnemies;
                case WorldmapArea.Sokara:
                    return sokaranEnemies;
                case WorldmapArea.Golnir:
                    return golnirEnemies;
                case WorldmapArea.TheGreatSteppes:
                    return greatSteppesEnemies;
                case WorldmapArea.Uttaku:
                    return uttakuEnemies;
                case WorldmapArea.Akatsurai:
                    return akatsuraiEnemies;
                case WorldmapArea.VioletOcean:
                    return violetOceanEnemies;
                case WorldmapArea.AnkonKonu:
                    return ankonKonuEnemies;
                case WorldmapArea.CastleOfLostSouls:
                    return castleOfLostSoulsEnemies;
                // Any unlisted value, including None, falls back to the Isle of Druids list.
                default:
                    return isleOfDruidsEnemies;
            }
        }

        private void StoreBestiary(BestiaryData data)
        {
            // Saved under the key "Bestiary", the same key LoadBestiary reads.
            FileManager.Save(data, "Bestiary");
        }

        private BestiaryData LoadBestiary()
        {
            return FileManager.Load<BestiaryData>("Bestiary");
        }
    }
}
