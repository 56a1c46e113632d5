namespace LorroRa
{
    /// <summary>
    /// Lists seven tip categories, from Exploration through General, as an enum.
    /// </summary>
    public enum TipType
    {
        Exploration,
        Inventory,
        Character_Creation,
        Combat, 
        Quest, 
        Ability_Checks, 
        General
    }
}
