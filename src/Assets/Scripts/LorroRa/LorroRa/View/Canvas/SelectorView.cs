/*
 * Steps a text label through a fixed array of options with increment and decrement buttons,
 * without wrapping. The public value field is the current index. Arrow clicks change it, and
 * UpdateValue copies the matching option into the child Text label. Update turns each arrow off at
 * its end of the range, which is what keeps clicks within bounds. After each click, focus moves to
 * the opposite arrow after a short delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
	public class SelectorView : MonoBehaviour
	{
		public string[]				selectorOptions;
		/// <summary>
		/// The index into selectorOptions. It can be set from outside, and RefreshShownValue then
		/// shows it.
		/// </summary>
		public int					value;
		public Button				incBtn;
		public Button				decBtn;

		private Text				label;
        /// <summary>
        /// Returns what the label shows. This can differ from selectorOptions[value] if value was
        /// set without a refresh.
        /// </summary>
        public string               TextValue { get { return (this.label.text); } }

        private void Awake()
		{
			// Assigned in Awake so that Start and the click handlers can rely on the label being
			// set.
			label = GetComponentInChildren<Text>();
		}

		private void Start()
		{
			// Sets the label only when value is a valid index. Otherwise the label keeps its
			// editor text.
			for (int i = 0; i < selectorOptions.Length; i++)
			{
				if (i == value)
				{
					label.text = selectorOptions[i];
				}
			}
		}

        private void Update()
        {
            // With three options, value 0 disables the left arrow and value 2 disables the right
            // arrow. A single option disables both.
            if (GetCurrentSelectionIndex() <= 0)
            {
                decBtn.interactable = false;
            }
            else
            {
                decBtn.interactable = true;
            }

            if (GetCurrentSelectionIndex() >= selectorOptions.Length - 1)
            {
                incBtn.interactable = false;
            }
            else
            {
                incBtn.interactable = true;
            }
        }

        public void OnRightArrowButtonClick()
		{
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            // value is incremented without a bound check. UpdateValue ignores indexes out of
            // range, so the label changes only for valid indexes.
            int currentSelection = GetCurrentSelectionIndex();
            currentSelection++;
            value = currentSelection;

            UpdateValue(currentSelection);

            // Clicking right moves focus to the left arrow after 0.1 seconds. The left-click
            // handler does the reverse.
            StartCoroutine(SelectDelayed(decBtn));
        }
		
		public void OnLeftArrowButtonClick()
		{
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            int currentSelection = GetCurrentSelectionIndex();
            currentSelection--;
            value = currentSelection;

            UpdateValue(currentSelection);

            StartCoroutine(SelectDelayed(incBtn));
        }

        private IEnumerator SelectDelayed(Button button)
        {
            yield return new WaitForSeconds(0.1f);
            button.Select();
        }

        private void UpdateValue(int index)
		{
            // Indexes outside 0..Length-1 leave the label unchanged.
            if (index > selectorOptions.Length - 1)
            {
                return;
            }

            if (index < 0)
            {
                return;
            }

            for (int i = 0; i < selectorOptions.Length; i++)
            {
                if (i == index)
                {
                    label.text = selectorOptions[i];
                }
            }
		}
		
		public void RefreshShownValue()
		{
			this.UpdateValue(this.value);
		}

        private int GetCurrentSelectionIndex()
        {
            return value;
        }
    }
}
