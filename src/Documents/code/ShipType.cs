/*
 * Lists three ship classes, with an Invalid value declared last.
 */
namespace LorroRa
{
    public enum ShipType
    {
        Barque,
        Brigantine,
        Galleon,
        Invalid
    }
}
