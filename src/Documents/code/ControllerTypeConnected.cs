/*
 * Lists four connected controller kinds, with Other for any remaining kind.
 */
namespace LorroRa
{
    public enum ControllerTypeConnected
    {
        Xbox,
        Playstation,
        Other,
        Nintendo
    }
}
