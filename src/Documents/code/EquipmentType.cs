/*
 * Lists fifteen equipment kinds, from Mainhand through Helmet, followed by a trailing None value.
 */
namespace LorroRa
{
    public enum EquipmentType
    {
        Mainhand,
        Offhand,
        Armor,
        Cloack,
        Gloves,
        Ring,
        Wand,
        Talisman,
        Orientation,
        Prop,
        Tool,
        Ranged,
        Ammo,
        Helmet,
        None
    }
}
