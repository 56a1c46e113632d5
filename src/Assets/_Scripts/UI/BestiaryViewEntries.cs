/*
 * Rebuilds the bestiary list for one area. It syncs the stored playthrough toggle and the tabs,
 * clears the enemy detail panel, replaces the entries with identified or unidentified views, then
 * fills the revealed counters and resets scroll and joystick selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;
namespace LorroRa {
    // The list part of the bestiary: the enemies of one area, identified once defeated (in this playthrough only,
    // or in any playthrough when the "current playthrough" toggle is off), and the revealed counters.
    public partial class BestiaryView {
        public void RefreshView (WorldmapArea area) {
            bool isCurrentPlaythrough = LocalStorage.IsBestiaryCurrentPlaythroughVisible;
            // Set without notify, so showing the stored state does not fire the toggle's change
            // handler from inside a refresh.
            currentPlaythroughToggle.SetIsOnWithoutNotify(isCurrentPlaythrough);

            foreach (BestiaryTabView tab in tabs) {
                tab.GetComponent<Toggle>().SetIsOnWithoutNotify(tab.WorldmapArea == area);
            }

            // no enemy chosen yet
            currentUnit = null;
            ToggleEnemyFigure(false);
            statsContainer.gameObject.SetActive(false);
            overviewTab.gameObject.SetActive(false);
            statsTab.gameObject.SetActive(false);
            orderNumber.gameObject.SetActive(false);
            emptyText.gameObject.SetActive(true);
            enemyTitle.text = string.Empty;

            // entries
            SelectEntryUnsubscribe();
            TransformHelper.RemoveChildren(entriesContainer);
            bestiaryEntries = new List<BestiaryEntryView>();

            BestiaryController bestiary = BestiaryController.Instance;
            List<UnitData> areaEnemies = bestiary.GetAreaEnemies(area);
            // Passes the negation of the toggle, as the total counter does; the result is a set of
            // titles.
            HashSet<string> defeatedEnemyNames = bestiary.GetDefeatedEnemyNames(area, !isCurrentPlaythrough);

            foreach (UnitData enemy in areaEnemies) {
                BestiaryEntryView entry = Instantiate(bestiaryEntryPrefab, entriesContainer);
                // Enemies are matched by title, so enemies that share a title are identified
                // together.
                if (defeatedEnemyNames.Contains(enemy.title)) {
                    entry.SetIdentified(enemy);
                } else {
                    entry.SetUnidentified(enemy);
                }
                bestiaryEntries.Add(entry);
            }
            SelectEntrySubscribe();

            // counters
            totalEntriesRevealed.text = bestiary.GetDefeatedEnemiesCounter(!isCurrentPlaythrough).ToString() + "/" + bestiary.GetEnemies().Count.ToString();
            areaEntriesRevealed.text = GetAreaName(area);
            // Distinct defeated titles over the area's enemy count, e.g. 3 defeated of 8 gives
            // "3/8".
            areaEntriesRevealedValue.text = defeatedEnemyNames.Count.ToString() + "/" + areaEnemies.Count.ToString();

            // 1 is the top of a ScrollRect, so the new list opens at its first entry.
            scrollRect.verticalNormalizedPosition = 1f;
            HandleJoystickSelection();
        }
    }
}
