using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The stack count of a slot (shown by the slot only when it holds more than one).
    /// </summary>
    public class ItemSlotStacks : MonoBehaviour
    {
        [SerializeField] Text amount;

        public Text GetText()
        {
            return amount;
        }

        public void SetText(string text)
        {
            amount.text = text;
        }
    }
}
