/*
 * Two line heights: Medium and Large.
 */
namespace LorroRa
{
    public enum LineHeight
    {
        Medium,
        Large,
    }
}
