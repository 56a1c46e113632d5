/*
 * Names the four axis-aligned directions: Right, Left, Up and Down.
 */
namespace LorroRa
{
    public enum ClosestDirection
    {
        Right,
        Left,
        Up,
        Down
    }
}
