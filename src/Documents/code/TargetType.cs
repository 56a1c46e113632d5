/*
 * Lists which side is targeted: Enemies, Allies, All or None.
 */
namespace LorroRa
{
    public enum TargetType
    {
        Enemies,
        Allies,
        All,
        None
    }
}
