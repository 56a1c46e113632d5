/*
 * Lists two ground kinds with explicit values: Land as 0, Water as 1.
 */
namespace LorroRa
{
    public enum GroundType
    {
        Land = 0,
        Water = 1,
    }
}
