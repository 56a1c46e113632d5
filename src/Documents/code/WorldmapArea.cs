/*
 * Worldmap regions, with None as the first and default value, then nine named areas.
 */
namespace LorroRa
{
    public enum WorldmapArea
    {
        None,
        IsleOfDruids,
        Sokara,
        Golnir,
        TheGreatSteppes,
        Uttaku,
        Akatsurai,
        VioletOcean,
        AnkonKonu,
        CastleOfLostSouls
    }
}
