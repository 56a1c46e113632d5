/*
 * Four highlight colours: Yellow, Green, Blue and Red.
 */
namespace LorroRa
{
    public enum HighlightColor
    {
        Yellow,
        Green,
        Blue,
        Red
    }
}
