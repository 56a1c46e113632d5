/*
 * Separates units into two kinds, Ally and Enemy, as an enum.
 */
namespace LorroRa
{
    public enum UnitType
    {
        Ally,
        Enemy
    }
}
