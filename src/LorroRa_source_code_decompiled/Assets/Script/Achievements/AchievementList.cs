/*
 * Stores a designer-edited list of Achievement assets and answers lookups by id or type, lists all
 * ids, and counts those whose DLC requirements are met according to the GamebookManager singleton.
 * Each query scans the list in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa {
    [CreateAssetMenu(fileName = "Achievement List", menuName = "LorroRa/Achievements/New Achievement List")]
    public class AchievementList : ScriptableObject
    {
        public List<Achievement> achievements;

        public Achievement FindItemByID(string id) {
            Achievement v = null;
            foreach (var item in achievements) {
                if (item.id.Equals(id)) {
                    // Returns a runtime copy of the first match, so edits to it leave the asset
                    // untouched; with no match the result stays null.
                    v = Instantiate(item);
                    break;
                }
            }
            return v;
        }
        
        public List<string> GetAllAchievementIDs() {
            List<string> IDs = new List<string>();
            foreach (var item in achievements) {
                // Duplicate ids are kept, one entry per achievement.
                IDs.Add(item.id);
            }

            return IDs;
        }

        public List<Achievement> GetAllAchievementsByType(AchievementType achievementType) {
            List<Achievement> IDs = new List<Achievement>();
            foreach (var item in achievements) {
                // Unlike FindItemByID, this returns the asset's own instances rather than copies.
                if (item.type.Equals(achievementType))
                    IDs.Add(item);
            }

            return IDs;
        }

        /// <summary>
        /// Gets the total number of achievements the player can unlock. Takes DLC into account.
        /// </summary>
        /// <returns></returns>
        public int GetCount() {
            int result = 0;

            // An achievement needing several DLCs counts only if every one is present; with
            // Akatsurai but not Violet Ocean, one needing both is skipped.
            foreach (var item in achievements) {
                if (item.RequiresAkatsuraiDLC()) {
                    if (!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC()) continue;
                }

                if (item.RequiresVioletOceanDLC()) {
                    if (!MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC()) continue;
                }

                if (item.RequiresCastleOfLostSoulsDLC()) {
                    if (!MonoSingleton<GamebookManager>.Instance.IsCastleOfLostSoulsDLC()) continue;
                }
                
                result++;
            }
            
            return result;
        }
    }
}
