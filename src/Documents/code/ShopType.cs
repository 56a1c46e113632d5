/*
 * Distinguishes two shop kinds, Market and Port, as a plain enum.
 */
namespace LorroRa
{
    public enum ShopType
    {
        Market,
        Port
    }
}
