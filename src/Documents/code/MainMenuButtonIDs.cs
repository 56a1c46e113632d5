/*
 * Six main menu buttons, from NewGame through Quit.
 */
namespace LorroRa
{
    public enum MainMenuButtonIDs
    {
        NewGame,
        LoadGame,
        ResumeGame,
        Options,
        Extras,
        Quit
    }
}
