using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    /// <summary>
    /// SkillSlotOverlayView. This is a simple MonoBehaviour class
    /// used as a marker for a skill slot overlay
    /// </summary>
    public class SkillSlotOverlayView : MonoBehaviour {
    }
}
