/*
 * Lists ten frame kinds, from Junk through Mythical, then Crew and Skill.
 */
namespace LorroRa
{
    public enum FrameType
    {
        Junk,
        Commun,
        Atypique,
        Rare,
        Epic,
        Legendary,
        Artefact,
        Mythical,
        Crew,
        Skill
    }
}
