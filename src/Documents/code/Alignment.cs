/*
 * Four alignment steps as signed values: negative ones (-5, -100) go back, positive ones (5, 100)
 * forward.
 */
namespace LorroRa
{
    public enum Alignment
    {
        SendToBack = -100,
        SendBackward = -5,
        SendForward = 5,
        BringToFront = 100
    }
}
