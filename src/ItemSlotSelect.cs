using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The selectable (joystick navigation) part of a slot. The slot enables it only while a joystick is the input.
    /// </summary>
    public class ItemSlotSelect : MonoBehaviour
    {
        [SerializeField] UISelectable uiSelectable;

        public UISelectable UISelectable
        {
            get
            {
                if (uiSelectable == null)
                {
                    uiSelectable = GetComponentInChildren<UISelectable>(true);
                }
                return uiSelectable;
            }
        }

        void OnEnable()
        {
            SetSelectableEnabled(true);
        }

        void OnDisable()
        {
            SetSelectableEnabled(false);
        }

        void SetSelectableEnabled(bool isEnabled)
        {
            if (UISelectable == null)
            {
                return;
            }

            Selectable selectable = UISelectable.GetComponent<Selectable>();
            if (selectable != null)
            {
                selectable.enabled = isEnabled;
            }
        }
    }
}
