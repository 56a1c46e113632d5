/*
 * Lists four difficulty levels, declared in lowercase from explorer to ironman.
 */
namespace LorroRa
{
    public enum Difficulty
    {
        explorer,
        adventurer,
        classic,
        ironman
    }
}
