// Stand-in for TextMeshPro's TMPro.TMP_InputField (src names only this TMPro type): the text and the focus that
// ActivateInputField gives. No caret, no rendering.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";
        [System.NonSerialized] private bool m_AllowInput;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return;
            }
            m_AllowInput = true;
        }

        public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
        {
            m_AllowInput = false;
            base.OnDeselect(eventData);
        }
    }
}
