/*
 * Three objective container tiers: EASY, ADEPT and MASTER.
 */
namespace LorroRa
{
    public enum ObjectiveContainerType
    {
        EASY,
        ADEPT,
        MASTER
    }
}
