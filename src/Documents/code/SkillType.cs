/*
 * Lists six skill kinds, from Warrior through Wayfarer, as a plain enum.
 */
namespace LorroRa
{
    public enum SkillType
    {
        Warrior,
        Troubadour,
        Mage,
        Priest,
        Rogue,
        Wayfarer
    }
}
