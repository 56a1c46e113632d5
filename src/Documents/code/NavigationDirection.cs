/*
 * Four navigation directions in clockwise order: Left, Up, Right, Down.
 */
namespace LorroRa
{
    public enum NavigationDirection
    {
        Left,
        Up,
        Right,
        Down
    }
}
