// Stand-in for TextMeshPro's TMPro.TMP_InputField (src names only this TMPro type): the text it holds. No caret, no
// focus, no rendering.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        /// <summary>
        /// Does nothing in this stub, whereas TextMeshPro's version gives the field focus for
        /// typing.
        /// </summary>
        public void ActivateInputField()
        {
        }
    }
}
