/*
 * Three body parts, in order from Feet through Body to Head.
 */
namespace LorroRa
{
    public enum BodyPart
    {
        Feet,
        Body,
        Head
    }
}
