/*
 * Lists two terrain kinds, Trap and Oil, as a plain enum.
 */
namespace LorroRa
{
    public enum TerrainType
    {
        Trap,
        Oil
    }
}
