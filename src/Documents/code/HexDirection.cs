/*
 * Names six hexagon directions, clockwise from LEFT through the top to BOTLEFT.
 */
namespace LorroRa
{
    public enum HexDirection
    {
        LEFT,
        TOPLEFT,
        TOPRIGHT,
        RIGHT,
        BOTRIGHT,
        BOTLEFT
    }
}
