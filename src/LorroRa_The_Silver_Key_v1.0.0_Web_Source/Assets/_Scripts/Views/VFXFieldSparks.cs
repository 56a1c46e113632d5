using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Marks the sparks effect under a MapChoiceView: shown while the map choice is visible and not hovered.
    /// </summary>
    public class VFXFieldSparks : MonoBehaviour
    {
    }
}
