/*
 * Two currencies: Shards and Mithrals.
 */
namespace LorroRa
{
    public enum CurrencyType
    {
        Shards,
        Mithrals
    }
}
