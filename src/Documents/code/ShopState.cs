/*
 * Lists five shop states, the last of which is None.
 */
namespace LorroRa
{
    public enum ShopState
    {
        Demo,
        Steam,
        GOG,
        Nintendo,
        None
    }
}
