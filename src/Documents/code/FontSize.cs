/*
 * Five font sizes in ascending order, from Small to ExtraLarge.
 */
namespace LorroRa
{
    public enum FontSize
    {
        Small,
        Normal,
        Large,
        Larger,
        ExtraLarge
    }
}
