/*
 * Four crew quality grades from Poor to Excellent, then Invalid last.
 */
namespace LorroRa
{
    public enum CrewQuality
    {
        Poor,
        Average,
        Good,
        Excellent,
        Invalid
    }
}
