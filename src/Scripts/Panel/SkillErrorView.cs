using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    /// <summary>
    /// SkillErrorView. This is a simple MonoBehaviour class
    /// purely for visual feedback for a wrong skill assignment
    /// </summary>
    public class SkillErrorView : MonoBehaviour {
    }
}
