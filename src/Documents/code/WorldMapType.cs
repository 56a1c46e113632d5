/*
 * Lists eight world map areas; WorldmapView compares their lowercased names with the player's map
 * location.
 */
namespace LorroRa
{
    public enum WorldMapType
    {
        ISLE_OF_DRUIDS, 
        SOKARA, 
        GOLNIR, 
        GREAT_STEPPES, 
        UTTAKU, 
        AKATSURAI, 
        VIOLET_OCEAN,
        FEATHERED_LANDS
    }
}
