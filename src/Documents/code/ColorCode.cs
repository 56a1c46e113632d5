/*
 * Three colour codes, all lower-case: red, green and black.
 */
namespace LorroRa
{
    public enum ColorCode
    {
        red,
        green,
        black,
    }
}
