/*
 * Cycles a child Text label through a settable array of options with wrap-around arrows. The
 * current position is recovered from the label text, not from the value field, so the label is the
 * source of truth. Each click writes both value and the label. SetSelectorOptions swaps in a new
 * array and resets to its first entry. The child Buttons are gathered in Awake so that
 * GetLeftArrow can hand out the first one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
	public class SelectorLoopView : MonoBehaviour
	{
		public string[]				    selectorOptions;
		/// <summary>
		/// Mirrors the selected index. The arrow handlers recompute the index from the label before
		/// changing it.
		/// </summary>
		[HideInInspector] public int	value;
	
		private Text				    label;
        private Button[]                buttons;
        public string                   TextValue { get { return (this.label.text); } }


        private void Awake()
		{
			this.label = this.GetComponentInChildren<Text>();
            // GetComponentsInChildren returns components in hierarchy order, so GetLeftArrow
            // depends on the left arrow being the first Button found.
            this.buttons = this.GetComponentsInChildren<Button>();
        }

		private void Start()
		{
			this.UpdateValue(this.value);
		}
		
		public void SetSelectorOptions(string[] selectorOptions)
		{
			this.selectorOptions = selectorOptions;
			// Every options change resets the selection to index 0.
			this.ResetSelector();
		}
		
		public void ResetSelector()
		{
            this.value = 0;
			// Reads index 0 directly, so the options array must contain at least one entry.
			this.label.text = this.selectorOptions[0];
            UpdateValue(value);
        }

		public void OnRightArrowButtonClick()
		{
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            int currentSelection = GetCurrentSelectionIndex();
            currentSelection++;
            // Wraps past the end. With three options, index 2 goes to 3 and then wraps to 0.
            if (currentSelection >= selectorOptions.Length)
                currentSelection = 0;

            value = currentSelection;
            this.UpdateValue(currentSelection);
		}
		
		public void OnLeftArrowButtonClick()
		{
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            int currentSelection = GetCurrentSelectionIndex();
            currentSelection--;
            // Wraps below zero. With three options, index 0 goes to -1 and then to 2.
            if (currentSelection < 0)
                currentSelection = selectorOptions.Length - 1;

            value = currentSelection;
            this.UpdateValue(currentSelection);
		}
		
		public void RefreshShownValue()
		{
			this.UpdateValue(this.value);
		}

        public Button GetLeftArrow()
        {
            return buttons[0];
        }

        private void UpdateValue(int index)
		{
			for (int i = 0; i < selectorOptions.Length; i++)
            {
                if (i == index)
                {
                    this.label.text = selectorOptions[i];
                }
            }
		}

        private int GetCurrentSelectionIndex()
        {
            // Returns the first option whose text equals the label. Duplicate option strings
            // therefore resolve to the earliest one, and a label that matches no option counts as
            // index 0.
            for (int i = 0; i < selectorOptions.Length; i++)
            {
                if (this.label.text.Equals(selectorOptions[i]))
                {
                    return i;
                }
            }

            return 0;
        }
    }
}
