/*
 * Lists three UI font sizes: Standard, Medium and Large.
 */
namespace LorroRa
{
    public enum FontSizeUI
    {
        Standard,
        Medium,
        Large
    }
}
