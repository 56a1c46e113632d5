using System.Text.RegularExpressions;

namespace LorroRa
{
    /// <summary>
    /// The rules part of a quest's story text: the sentences that tell what the hero gains or loses (Endurance, ability
    /// and level points, pièces) are shown with icons in the story, and are left out of the quest log's description.
    /// </summary>
    public partial class Quest
    {
        // one sentence: from after the previous sentence end (or line start) to its own end
        private const string SENTENCE_START = @"[^.!?\r\n]*";
        private const string SENTENCE_END = @"[^.!?\r\n]*[.!?]*[ \t]*";

        private static readonly Regex StaminaText = new Regex(
            SENTENCE_START + @"\d+\s+(?:points?\s+)?(?:d['’]\s*)?(?:endurance|stamina)\b" + SENTENCE_END,
            RegexOptions.IgnoreCase);

        private static readonly Regex AbilityGainText = new Regex(
            SENTENCE_START + @"\b(?:re)?gagn\w*\s+(?:\w+\s+)?\d+\s+(?:points?\s+(?:de\s+|d['’]\s*)?)?(?:charisme|combat|magie|piété|discrétion|repérage|défense|nahual|niveaux?|rang)\b" + SENTENCE_END,
            RegexOptions.IgnoreCase);

        private static readonly Regex ShardsText = new Regex(
            SENTENCE_START + @"\d+\s+(?:pièces?|éclats?|shards?)\b" + SENTENCE_END,
            RegexOptions.IgnoreCase);

        private string StripStaminaText(string desc)
        {
            return StaminaText.Replace(desc, string.Empty);
        }

        private string StripAbiltyGainTexts(string desc)
        {
            return AbilityGainText.Replace(desc, string.Empty);
        }

        private string StripShardsText(string desc)
        {
            return ShardsText.Replace(desc, string.Empty);
        }
    }
}
