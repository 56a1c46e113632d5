/*
 * Lists two item container kinds: FLASK and TRAVELLERS_BAG.
 */
namespace LorroRa
{
    public enum ItemContainerType
    {
        FLASK,
        TRAVELLERS_BAG
    }
}
