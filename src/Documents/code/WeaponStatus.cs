/*
 * Three weapon states: Unarmed, Melee and Ranged.
 */
namespace LorroRa
{
    public enum WeaponStatus
    {
        Unarmed,
        Melee,
        Ranged
    }
}
