/*
 * Lists three expertise tiers in declared order: Novice, Adept and Master.
 */
namespace LorroRa
{
    public enum SkillExpertise
    {
        Novice,
        Adept,
        Master
    }
}
