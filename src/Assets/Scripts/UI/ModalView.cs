/*
 * Builds a modal dialog that shows a question with either a single OK button or a pair of yes/no
 * buttons, each running a caller-supplied action and then hiding the modal. Each Choice call first
 * clears the previous buttons and actions, creates new buttons under the container, and records
 * each action in a list whose indexes match the button list. Show brings the modal to the front
 * and selects the first button after a short delay. While the show animation state is playing,
 * Update maps the Cancel, JoystickA and JoystickX inputs onto hiding or onto those recorded
 * actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace LorroRa
{
    /// <summary>
    /// Modal dialog built on DialogueView; the button and action lists are rebuilt on every Choice
    /// call.
    /// </summary>
    public class ModalView : DialogueView
    {
        public Text question;

        // BUTTONS
        public Button buttonPrefab; // ButtonView prefab.
        public Transform buttonsContainer; // Must be referenced to a container object aka the Modal object itself.

        // Buttons         
        List<Button> buttons = new List<Button>(); // ButtonView collection, limit to two.

        // Events.
        List<UnityAction> events = new List<UnityAction>();

        // Joystick views.
        // Must be referenced in the Modal inspector.
        public List<Image> joystickButtons;

        // Helper method which deletes the button gameobjects.
        void DestroyButtonGameObjects()
        {
            // Walks the children from last to first so the remaining indexes stay valid. This
            // removes every child of the container, not only the ones held in the buttons list.
            for (int i = buttonsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(buttonsContainer.GetChild(i).gameObject);
            }
        }

        void ClearButtons()
        {
            // A new list is assigned instead of clearing the old one; the button objects
            // themselves are removed by DestroyButtonGameObjects.
            buttons = new List<Button>();
        }

        void ClearEvents()
        {
            events = new List<UnityAction>();
        }

        void Clear()
        {
            // Runs before new buttons are added, so nothing is left over from an earlier question.
            DestroyButtonGameObjects();
            ClearButtons();
            ClearEvents();
        }

        Button CreateModalButtonView(string text = "Annuler")
        {
            Button _button = Instantiate<Button>(buttonPrefab);
            _button.GetComponentInChildren<Text>().text = text;
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            _button.transform.SetParent(buttonsContainer, false);
            return _button;
        }

        Button GetFirstButton()
        {
            if (buttons.Count == 0)
            {
                return null;
            }

            return buttons[0];
        }

        void OnButtonClick(UnityAction clickEvent)
        {
            // The click sound plays and the modal hides even when no action was supplied.
            SoundManager.Instance.PlayBtnClick();

            if (clickEvent != null)
            {
                clickEvent();
            }

            Hide();
        }

        UnityAction GetEventByIndex(int index)
        {
            // An index past the end gives null, which OnButtonClick treats as simply closing the
            // modal.
            if (index < events.Count)
            {
                return events[index];
            }

            return null;
        }

        IEnumerator SetDefaultUISelectedDelayed()
        {
            // When the joystick is not active, one extra frame passes before the 0.1 second wait.
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.1f);

            SetDefaultUISelected();
        }

        void SetDefaultUISelected()
        {
            // Clearing the selection first makes the EventSystem treat the next call as a fresh
            // selection.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(GetFirstButton().gameObject);
        }

        void SetJoystickButtonsActive()
        {
            // Pairs joystick hint images with buttons by index: with two buttons and three images,
            // the first two are shown and the third is hidden.
            for (int i = 0; i < joystickButtons.Count; i++)
            {
                if (i < buttons.Count)
                {
                    joystickButtons[i].gameObject.SetActive(true);
                }
                else
                {
                    joystickButtons[i].gameObject.SetActive(false);
                }
            }
        }

        public override void Show()
        {
            base.Show();

            // Move modal to the front of the hierarchy.
            transform.SetAsLastSibling();

            // Wait prevents double effect on controller/keyboard Return button.
            StartCoroutine(SetDefaultUISelectedDelayed());
        }

        public void Choice(string question, UnityAction cancelEvent)
        {
            // User question.
            this.question.text = question;

            // Clear buttons and
            // events.
            Clear();

            // Instantiate display button prefab.
            // Register yes action.
            var _okButton = CreateModalButtonView("OK");
            // The OK button runs cancelEvent, and it is stored at index 0 so JoystickA triggers it
            // too.
            _okButton.onClick.AddListener(() => { this.OnButtonClick(cancelEvent); });
            buttons.Add(_okButton);
            events.Add(cancelEvent);

            // Joystick specific.
            SetJoystickButtonsActive();

            // Displays popup.
            Show();
        }

        public void Choice(string question, UnityAction yesEvent, UnityAction noEvent = null)
        {
            // User question.
            this.question.text = question;

            // Clear buttons and
            // events.
            Clear();

            // Instantiate display button prefab.
            // Register yes action.
            var _positiveButton = CreateModalButtonView("OUI");
            _positiveButton.onClick.AddListener(() => { this.OnButtonClick(yesEvent); });
            buttons.Add(_positiveButton);
            // The order of the Add calls matters: yes is index 0 for JoystickA, and no is index 1
            // for JoystickX.
            events.Add(yesEvent);

            // Instantiate display button prefab.
            // Register no action.
            var _negativeButton = CreateModalButtonView("NON");
            _negativeButton.onClick.AddListener(() => { this.OnButtonClick(noEvent); });
            buttons.Add(_negativeButton);
            events.Add(noEvent);

            // Joystick specific.
            SetJoystickButtonsActive();

            // Displays popup.
            Show();
        }

        protected override void Update()
        {
            base.Update();

            if (!isVisible)
            {
                return;
            }
            // Input is ignored unless the show animation state is playing, so key presses during
            // opening or closing do nothing.
            if (!GetCurrentAnimationState().Equals("UIWindowShow"))
            {
                return;
            }

            if (InputManager.GetButtonDown("Cancel"))
            {
                // Cancel closes the modal without running any recorded action.
                Hide();
                return;
            }

            // Generic controller events.
            if (InputManager.GetButtonDown("JoystickA") && buttons.Count >= 0)
            {
                // Each branch returns, so at most one input is handled per frame.
                OnButtonClick(GetEventByIndex(0));
                return;
            }

            if (InputManager.GetButtonDown("JoystickX") && buttons.Count > 0)
            {
                OnButtonClick(GetEventByIndex(1));
                return;
            }
        }
    }
}
