/*
 * Base text-input dialogue. Show clears the field, focuses it and switches off story keyboard
 * shortcuts, and Hide switches them back on. Enter, keypad Enter and a joystick X press all lead
 * to OnOKButtonClick, which here only plays a click; subclasses can override it together with Init
 * and Validate.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace LorroRa
{
    public class InputDialogueView : DialogueView
    {
        public Button ok;
        public InputField input;
        public Text label;

        public override void Show()
        {
            base.Show();

            StoryController.Instance.KeyboardShortcutsActive = false;

            // Reset on Show
            input.text = "";
            input.Select();
            input.ActivateInputField();

            Init();

            // If the backpack is shown along the context menu, the input field loses its focus after a couple frames.
            StartCoroutine(WaitForInputActivation());
        }

        public IEnumerator WaitForInputActivation()
        {
            // Focus is taken a second time after 0.2 s. The same routine runs again whenever a
            // modal closes while this dialogue is shown.
            yield return new WaitForSeconds(0.2f);
            input.Select();
            input.ActivateInputField();
        }

        public override void Hide()
        {
            base.Hide();
            StoryController.Instance.KeyboardShortcutsActive = true;
        }

        // bind with button enabling manual confirmation
        public void Confirm()
        {
            OnOKButtonClick();
        }

        public virtual void OnOKButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
        }

        protected virtual bool Validate(string input)
        {
            // unimplemented
            return true;
        }

        protected virtual void Init()
        {
            label.text = "Veuillez saisir le texte requis.";
        }

        protected override void OnModalDialogueHide(DialogueView dialogue)
        {
            base.OnModalDialogueHide(dialogue);

            if (!isVisible)
            {
                return;
            }

            // A modal takes focus away from the field, so focus is reclaimed once the modal hides,
            // provided this dialogue is still up.
            StartCoroutine(WaitForInputActivation());
        }

        // Override in child class
        protected virtual void UpdateJoystickInput()
        {
            // Joystick confirmation is skipped while a modal is open.
            if (ModalController.Instance.IsVisible())
            {
                return;
            }

            if (!isVisible)
            {
                return;
            }

            if (InputManager.GetButtonDown("JoystickX"))
            {
                OnOKButtonClick();
                return;
            }
        }

        protected override void Update()
        {
            base.Update();

            if (!isVisible)
            {
                return;
            }

            // PC Equivalent
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnOKButtonClick();
                return;
            }

            // The keyboard check returns first, so Enter and X together confirm only once in a
            // frame.
            UpdateJoystickInput();
        }
    }
}
