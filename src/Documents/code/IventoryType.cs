/*
 * Distinguishes two inventory kinds, Equipment and Backpack, as a plain enum.
 */
namespace LorroRa
{
    public enum IventoryType
    {
        Equipment,
        Backpack
    }
}
