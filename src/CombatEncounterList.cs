/*
 * Catalogue of combat encounters and enemy units. Encounters are handed out as copies by id;
 * defeated enemy titles come from which encounters' victory knots the gamebook reports as visited;
 * enemy lists are filtered by world map area and sorted by their order value.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Combat Encounters List", menuName = "LorroRa/Combat Encounters List")]
    public class CombatEncountersList : ScriptableObject
    {
        public List<CombatEncounter> combatEncounters;
        public List<UnitData> enemies;

        /// <summary>
        /// Clones the first encounter whose id matches exactly, so per-fight changes never alter
        /// the catalogue's asset; null when none matches.
        /// </summary>
        public CombatEncounter FindItemByID(string id)
        {
            CombatEncounter combatEncounter = null;
            foreach (CombatEncounter encounter in combatEncounters)
            {
                if (encounter.id.Equals(id))
                {
                    combatEncounter = Instantiate(encounter);
                    break;
                }
            }

            return combatEncounter;
        }

        public HashSet<string> GetDefeatedEnemyNames(GamebookManager gamebookManager)
        {
            HashSet<string> defeatedEnemyNames = new HashSet<string>();
            // The check path appends ".victory" to the encounter id, so encounter "x" counts as
            // won once path "x.victory" is visited; titles rather than ids are collected, and the
            // set drops repeats.
            foreach (CombatEncounter combatEncounter in combatEncounters)
            {
                // if the player has completed a encounter, add the names of the enemies he's defeated
                if (gamebookManager.IsTextAtKnotPathVisitted(combatEncounter.id + ".victory"))
                {
                    foreach (UnitData enemy in combatEncounter.enemies)
                    {
                        defeatedEnemyNames.Add(enemy.title);
                    }

                    // This encounter also credits a "Badger" title that does not come from its
                    // enemies list.
                    if (combatEncounter.id.Equals("hairy_arms_encounter"))
                    {
                        defeatedEnemyNames.Add("Badger");
                    }
                }
            }

            return defeatedEnemyNames;
        }

        /// <summary>
        /// Reads the catalogue's own enemies list, independent of the encounters; enemies sharing a
        /// title collapse into one entry.
        /// </summary>
        public HashSet<string> GetUniqueEnemyNames()
        {
            HashSet<string> enemyNames = new HashSet<string>();
            foreach (UnitData enemy in enemies)
            {
                enemyNames.Add(enemy.title);
            }

            return enemyNames;
        }

        /// <summary>
        /// Area None means every enemy that has an area, while any other area keeps only exact
        /// matches; enemies whose area is None are never returned in either case.
        /// </summary>
        public List<UnitData> GetUniqueEnemies(WorldmapArea worldmapArea)
        {
            List<UnitData> availableEnemies = new List<UnitData>();

            foreach (UnitData enemy in enemies)
            {
                if(worldmapArea == WorldmapArea.None)
                {
                    if(enemy.area != WorldmapArea.None)
                    {
                        availableEnemies.Add(enemy);
                    }
                } else if(enemy.area == worldmapArea)
                {
                    availableEnemies.Add(enemy);
                }
            }

            // OrderBy is a stable sort, so enemies sharing an orderID keep their list order.
            availableEnemies = availableEnemies.OrderBy(enemy => enemy.orderID).ToList();

            return availableEnemies;
        }
    }
}
