/*
 * Dialog for moving coins between the character's purse (money) and stash (stash_money), with the
 * direction set by isDeposit. Show reads the current character, sets the upper bound to the source
 * balance and prefills the field with that maximum. Every edit of the field runs ValidateFormat,
 * which clamps the number to between 1 and the bound. The arrow buttons step the value by one, and
 * Update disables each arrow at its end of the range. OK, by click or by the JoystickX button,
 * moves the amount, writes both balances back to GamebookManager and closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorroRa
{
    public class MoneyTransferView : InputDialogueView
    {
        public Button leftArrow;
        public Button rightArrow;
        public bool isDeposit;

        PlayerCharacter character;

        /// <summary>
        /// Upper bound of the transfer, taken from the source balance in Show.
        /// </summary>
        int max;

        // Start is called before the first frame update
        void Start()
        {
            character = GamebookManager.Instance.character;
            // Registered once, so every later change to input.text, including the writes from the
            // arrow buttons, passes through ValidateFormat.
            input.onValueChanged.AddListener(ValidateFormat);
        }

        public override void Show()
        {
            base.Show();
            // Read again at each opening so the bound reflects the balances at that moment, not
            // the ones seen at Start.
            character = GamebookManager.Instance.character;

            if (isDeposit)
            {
                label.text = "Entrez le nombre de pièces à déposer";
                max = character.money;
            }
            else
            {
                label.text = "Entrez le nombre de pièces à retirer";
                max = character.stash_money;
            }

            input.text = max.ToString();

            SetDefaultSelectUI(leftArrow.gameObject);
            SelectUI();
        }

        /// <summary>
        /// A failed parse leaves 0, which then clamps up to 1; a value above the bound is cut down
        /// to it, so typing 75 with max 40 leaves 40.
        /// </summary>
        void ValidateFormat(string val)
        {
            int intVal;
            int.TryParse(val, out intVal);
            intVal = Mathf.Clamp(intVal, 1, max);
            input.text = intVal.ToString(); 
        }

        protected override void Update()
        {
            base.Update();

            int intVal;

            int.TryParse(input.text, out intVal);
            // The field is read every frame. An arrow stays enabled only while the value can still
            // move its way, so at 1 the left arrow is off and at max the right one is.
            if(intVal <= 1)
            {
                leftArrow.interactable = false;
            }
            else
            {
                leftArrow.interactable = true;
            }

            if(intVal >= max)
            {
                rightArrow.interactable = false;
            }
            else
            {
                rightArrow.interactable = true;
            }

            // Joystick Input.
            UpdateJoystickInput();
        }

        /// <summary>
        /// JoystickX acts as the OK button, but not while a modal is open or while this dialog is
        /// hidden.
        /// </summary>
        protected override void UpdateJoystickInput()
        {
            // In case the ModalController is open: return.
            if (ModalController.Instance.IsVisible())
            {
                return;
            }

            // In case this controller is not active: return.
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

        public void OnRightArrowButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();

            // The incremented value is written back through ValidateFormat's clamp, so pressing
            // past max leaves the field at max.
            int intVal = int.Parse(input.text);
            intVal++;
            input.text = intVal.ToString();

            // Wait to validate rightArrow and leftArrow button state.
            StartCoroutine(ManageDisabledSelectionDelayed());
        }

        public void OnLeftArrowButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();

            int intVal = int.Parse(input.text);
            intVal--;
            input.text = intVal.ToString();

            // Wait to validate rightArrow and leftArrow button state.
            StartCoroutine(ManageDisabledSelectionDelayed());
        }

        public override void OnOKButtonClick()
        {
            if (!isVisible)
            {
                return;
            }

            int val = 0;
            int.TryParse(input.text, out val);
            // Clamped again to between 0 and the bound (0 if the bound is negative), so whatever
            // the field holds, no more than the source balance moves.
            val = Mathf.Clamp(val, 0, Mathf.Max(max, 0));

            if (isDeposit)
            {
                // A deposit moves val from the purse to the stash and a withdrawal does the
                // reverse, so the sum of the two balances stays the same.
                character.stash_money += val;
                character.money -= val;
            }
            else
            {
                character.money += val;
                character.stash_money -= val;
            }

            // Pushes both balances to GamebookManager under these keys so the story state matches
            // the character.
            GamebookManager.Instance.SetValue("stash_money", character.stash_money);
            GamebookManager.Instance.SetValue("money", character.money);

            SoundManager.Instance.PlaySingle("Coins");

            // Simulate click on close button.
            OnCloseButtonClick();
        }

        /// <summary>
        /// After a short wait, which lets Update refresh the arrows' interactable flags, passes the
        /// disabled arrow to SetSelectedUI, checking the left arrow first. When both arrows are
        /// enabled, nothing changes.
        /// </summary>
        IEnumerator ManageDisabledSelectionDelayed()
        {
            yield return new WaitForSeconds(0.01f);

            if (!isVisible)
            {
                yield break;
            }

            if (!leftArrow.interactable)
            {
                SetSelectedUI(leftArrow.gameObject);
                yield break;
            }

            if (!rightArrow.interactable)
            {
                SetSelectedUI(rightArrow.gameObject);
                yield break;
            }
        }
    }
}
