/*
 * Names the four corners in clockwise order, starting from BotLeft.
 */
namespace LorroRa
{
    public enum CornerLocations
    {
        BotLeft,
        TopLeft,
        TopRight,
        BotRight
    }
}
