/*
 * Lists four targeting modes: Single, Multiple, Self and Cell.
 */
namespace LorroRa
{
    public enum Target
    {
        Single,
        Multiple,
        Self,
        Cell
    }
}
