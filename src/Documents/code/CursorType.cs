/*
 * Lists seven cursor appearances, with Default first and Load last.
 */
namespace LorroRa
{
    public enum CursorType
    {
        Default,
        Pointer,
        Melee,
        Range,
        Invalid,
        Move,
        Load
    }
}
