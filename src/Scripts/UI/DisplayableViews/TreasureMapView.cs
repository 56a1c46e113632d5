/*
 * An empty DialogueView subclass that adds nothing to the base dialogue.
 */
namespace LorroRa
{
    public class TreasureMapView : DialogueView
    {
        
    }
}
