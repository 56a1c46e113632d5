/*
 * Quest asset whose state and description come from which paths under its ink_knot the story has
 * visited, such as ink_knot plus ".accepted". GetQuestStatus checks those paths in a fixed
 * priority order. GetDescription picks the text for the furthest objective reached, then strips
 * icon labels, meta tags, stamina, ability and shard texts, and blank lines. Target areas and
 * rewards come from serialized lists, except for one quest in the demo build.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class that stores a quest data.
    /// </summary>
    [CreateAssetMenu(fileName = "New Quest", menuName = "LorroRa/Quest")]
    public partial class Quest : ScriptableObject
    {
        public string title;
        public string ink_knot;
        public string ink_quest_area;
        public string ink_target_area;
        [SerializeField] private List<string> ink_target_areas;
        public string difficulty;
        public bool isTracked;
        public bool requiresAcceptedParagraph;
        [SerializeField] private List<string> rewards;
        public Item requiredItemWhenUpdated;
        public Item requiredItemWhenAccepted;

        /// <summary>
        /// Gets the ink target areas.
        /// </summary>
        /// <returns>The ink target areas.</returns>
        public List<string> GetInkTargetAreas()
        {
            //  replace the final destination region for the demo for the druid quest
            // In the preview build, players will be sent directly to Golnir Port as the final destination.
            if (MonoSingleton<GamebookManager>.Instance.IsDemo() && ink_knot.Equals("druid_leader_quest"))
            {
                // The demo override returns a new list on each call. The normal path below hands
                // out the serialized list itself, so a caller that changes it changes this quest's
                // list.
                return new List<string> { "golnir_coastal_road" };
            }

            return ink_target_areas;
        }

        /// <summary>
        /// Gets the rewards.
        /// </summary>
        /// <returns>The rewards.</returns>
        public List<string> GetRewards()
        {
            if (MonoSingleton<GamebookManager>.Instance.IsDemo() && ink_knot.Equals("druid_leader_quest"))
            {
                return new List<string> { "Gagne 1 niveau" };
            }
            
            return rewards;
        }
        
        
        public QuestStatus GetQuestStatus(GamebookManager gm)
        {
            // The order decides the result, because several paths can be visited at once. E.g.
            // with .no_quest, .accepted and .failed visited the quest is Failed, and if
            // .has_objective is also visited it is Completed.
            if (!gm.IsTextAtKnotPathVisitted(ink_knot + ".no_quest"))
            {
                return QuestStatus.Undiscovered;
            }

            if (gm.IsTextAtKnotPathVisitted(ink_knot + ".has_objective"))
            {
                return QuestStatus.Completed;
            }

            // Failure also comes from the story variable read by IsQuestFailedViaItemLoss, even if
            // the failed path was never visited.
            if (gm.IsTextAtKnotPathVisitted(ink_knot + ".failed") || IsQuestFailedViaItemLoss(gm))
            {
                return QuestStatus.Failed;
            }

            // The .updated path maps to Pending and .objective_updated to Updated, and both rank
            // above Started.
            if (gm.IsTextAtKnotPathVisitted(ink_knot + ".updated"))
            {
                return QuestStatus.Pending;
            }

            if (gm.IsTextAtKnotPathVisitted(ink_knot + ".objective_updated"))
            {
                return QuestStatus.Updated;
            }

            if (gm.IsTextAtKnotPathVisitted(ink_knot + ".accepted"))
            {
                return QuestStatus.Started;
            }

            if (gm.IsTextAtKnotPathVisitted(ink_knot + ".no_quest"))
            {
                return QuestStatus.Discovered;
            }

            return QuestStatus.Pending;
        }

        public bool IsQuestFailedViaItemLoss(GamebookManager gm)
        {
            try
            {
                // Reads a story variable named is_<ink_knot>_failed, e.g.
                // is_druid_leader_quest_failed. A value of 1 means failed, and any exception from
                // the read or the int cast gives false.
                return (int)gm.GetValue("is_" + ink_knot + "_failed") == 1;
            }
            catch
            {
                return false;
            }
        }
        public bool IsQuestCompleted(GamebookManager gm)
        {
            // Only infernal_boots_quest can also complete through its has_objective_no_title path.
            if (ink_knot.Equals("infernal_boots_quest") && gm.IsTextAtKnotPathVisitted(ink_knot + ".has_objective_no_title"))
            {
                return true;
            }

            return gm.IsTextAtKnotPathVisitted(ink_knot + ".has_objective");
        }

        public bool IsQuestFirstObjectiveCompleted(GamebookManager gm)
        {
            // Reads the has_third_objective path; GetDescription tests the second objective before
            // this one.
            return gm.IsTextAtKnotPathVisitted(ink_knot + ".has_third_objective");
        }

        public bool IsQuestSecondObjectiveCompleted(GamebookManager gm)
        {
            return gm.IsTextAtKnotPathVisitted(ink_knot + ".has_second_objective");
        }

        public string GetDescription(GamebookManager gm)
        {
            var desc = "";
            // Texts are tried from the furthest progress down: completion, second objective, first
            // objective, then the intro. E.g. with has_second_objective visited, the .objective
            // text is shown.
            if (IsQuestCompleted(gm))
            {
                if (ink_knot.Equals("infernal_boots_quest") && gm.IsTextAtKnotPathVisitted(ink_knot + ".has_objective_no_title"))
                {
                    desc = gm.GetTextAtKnotPath(ink_knot + ".has_objective_no_title");
                }
                else
                {
                    desc = gm.GetTextAtKnotPath(ink_knot + ".has_objective");
                }
            }
            else if (IsQuestSecondObjectiveCompleted(gm))
            {
                desc = gm.GetTextAtKnotPath(ink_knot + ".objective");
            }
            else if (IsQuestFirstObjectiveCompleted(gm))
            {
                desc = gm.GetTextAtKnotPath(ink_knot + ".second_objective");
            }
            else
            {
                desc = gm.GetTextAtKnotPath(ink_knot + ".no_quest");
                if (requiresAcceptedParagraph)
                {
                    // When required, the accepted paragraph is added on a new line after the intro
                    // text.
                    desc = desc + "\n" + gm.GetTextAtKnotPath(ink_knot + ".accepted");
                }
            }

            return StripDescriptionFromMetaText(desc);
        }

        private string StripDescriptionFromMetaText(string desc)
        {
            // Every occurrence of each label, then of each tag, is removed before the stamina,
            // ability-gain and shard texts are stripped.
            foreach (var label in Constants.STORY_ICON_LABELS)
            {
                if (desc.Contains(label))
                {
                    desc = desc.Replace(label, "");
                }
            }

            foreach (var tag in Constants.STORY_META_TAGS)
            {
                if (desc.Contains(tag))
                {
                    desc = desc.Replace(tag, "");
                }
            }

            desc = StripStaminaText(desc);
            desc = StripAbiltyGainTexts(desc);

            desc = StripShardsText(desc);

            return RemoveEmptyLines(desc);
        }

        private string RemoveEmptyLines(string input)
        {
            // In multiline mode this drops each whitespace-only line together with its line break,
            // e.g. "a\n\n  \nb" becomes "a\nb".
            return Regex.Replace(input, @"^\s*$[\r\n]*", string.Empty, RegexOptions.Multiline);
        }
    }
}
