/*
 * Asset grouping quests under a title and id, and scanning them for quests that count as failed
 * because a required item is missing from both inventory and stash.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class used to store a list of Quests.
    /// </summary>
    [CreateAssetMenu(fileName = "Quest List", menuName = "LorroRa/Quest List")]
    public class QuestList : ScriptableObject
    {
        public string title;
        public string id;
        public List<Quest> quests;

        public bool CheckIfQuestFailed(GamebookManager gm, out List<Quest> failedQuests)
        {
            var result = false;
            // Always set to a fresh list, so callers get an empty list rather than null when
            // nothing fails.
            failedQuests = new List<Quest>();
            foreach (var q in quests)
            {
                if (q.GetQuestStatus(gm) == QuestStatus.Undiscovered ||
                    q.GetQuestStatus(gm) == QuestStatus.Failed)
                {
                    continue;
                }

                // Pending quests check the item required once updated, and started quests the item
                // required once accepted. The else adds each quest at most once, and an item kept
                // in the stash still counts as held.
                if (q.requiredItemWhenUpdated != null &&
                    q.GetQuestStatus(gm) == QuestStatus.Pending
                    && !gm.HasItem(q.requiredItemWhenUpdated.id) && !gm.StashHasItem(q.requiredItemWhenUpdated.id))
                {
                    failedQuests.Add(q);
                    result = true;
                }
                else if (q.requiredItemWhenAccepted != null &&
                    q.GetQuestStatus(gm) == QuestStatus.Started
                    && !gm.HasItem(q.requiredItemWhenAccepted.id) && !gm.StashHasItem(q.requiredItemWhenAccepted.id))
                {
                    failedQuests.Add(q);
                    result = true;
                }
            }
            return result;
        }
    }
}
