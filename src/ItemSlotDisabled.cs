using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The shade over a slot that cannot be used now (e.g. equipment during combat). A disabled slot ignores clicks.
    /// </summary>
    public class ItemSlotDisabled : MonoBehaviour
    {
        [SerializeField] Image shade;
        bool isVisible;

        void Awake()
        {
            if (shade != null)
            {
                shade.enabled = isVisible;
            }
        }

        public void SetVisible(bool isVisible)
        {
            this.isVisible = isVisible;
            if (shade != null)
            {
                shade.enabled = isVisible;
            }
        }

        public bool IsVisible()
        {
            return isVisible;
        }
    }
}
