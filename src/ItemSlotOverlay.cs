using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The overlay shown over a slot while the pointer is on it.
    /// </summary>
    public class ItemSlotOverlay : MonoBehaviour
    {
        [SerializeField] Image overlay;

        public void SetVisible(bool isVisible)
        {
            if (overlay != null)
            {
                overlay.enabled = isVisible;
            }
        }
    }
}
