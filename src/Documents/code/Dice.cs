/*
 * Four dice slots, named first through fourth, valued 0 to 3.
 */
namespace LorroRa
{
    public enum Dice
    {
        first,
        second,
        third,
        fourth
    }
}
