/*
 * Lists thirteen controller inputs; JoystickLT, JoystickRT and VerticalRight match the axis names
 * that WorldmapView reads.
 */
namespace LorroRa
{
    public enum JoystickButtonType
    {
        Pause,
        JoystickX,
        JoystickY,
        JoystickA,
        JoystickB,
        VerticalRight,
        JoystickLB,
        JoystickRB,
        JoystickDpad,
        JoystickDialogue,
        JoystickLT,
        JoystickRT,
        VerticalLeft
    }
}
