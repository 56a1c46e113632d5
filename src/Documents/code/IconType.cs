/*
 * Distinguishes Quest and Player icons; WorldmapIcon scales Player icons with an extra offset.
 */
namespace LorroRa
{
    public enum IconType
    {
        Quest,
        Player
    }
}
