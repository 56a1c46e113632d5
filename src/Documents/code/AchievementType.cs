/*
 * Three achievement categories: Quest, Character and Exploration.
 */
namespace LorroRa
{
    public enum AchievementType
    {
        Quest,
        Character, 
        Exploration
    }
}
