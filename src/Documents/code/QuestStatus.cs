/*
 * Lists seven quest states, from Completed and Failed through Discovered and Updated.
 */
namespace LorroRa
{
    public enum QuestStatus
    {
        Completed,
        Failed,
        Started,
        Pending,
        Undiscovered,
        Discovered,
        Updated
    }
}
