using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The icon of the item held by a slot. A slot whose icon is hidden is empty.
    /// </summary>
    public class ItemSlotIcon : MonoBehaviour
    {
        [SerializeField] Image icon;
        bool isVisible;

        void Awake()
        {
            if (icon != null)
            {
                icon.enabled = isVisible;
            }
        }

        public void SetImage(Sprite sprite)
        {
            if (icon != null)
            {
                icon.overrideSprite = sprite;
            }
        }

        public void SetVisible(bool isVisible)
        {
            this.isVisible = isVisible;
            if (icon != null)
            {
                icon.enabled = isVisible;
            }
        }

        public bool IsVisible()
        {
            return isVisible;
        }
    }
}
