/*
 * Distinguishes the two range kinds, Melee and Ranged, as a plain enum.
 */
namespace LorroRa
{
    public enum RangeType
    {
        Melee,
        Ranged
    }
}
