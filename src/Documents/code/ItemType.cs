/*
 * Lists fifteen item categories, with an All value declared between Ship and Ammunition.
 */
namespace LorroRa
{
    public enum ItemType
    {
        Weapon,
        Armor,
        Jewellery,
        Equipment,
        Trinket,
        Alchemy,
        Consumable,
        Key,
        Scroll,
        Trophy,
        Cargo,
        Crew,
        Ship,
        All,
        Ammunition
    }
}
