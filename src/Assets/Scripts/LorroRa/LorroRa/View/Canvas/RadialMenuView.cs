/*
 * Runs a six-slot radial menu driven by a joystick's RB button and left stick. Holding RB shows
 * the menu, the stick picks a slot by its rounded direction, and releasing RB reports that slot's
 * position in radialButtons to UIController.OnRadialMenuClick and hides the menu. Update ignores
 * everything while a modal, the tutorial view or a MenuController is active. In combat only the
 * inventory slot stays enabled. The lastSelected field carries the choice from OnStickMove to
 * OnShowButtonReleased, and buttonDelayer with a short Invoke throttles how often the stick can
 * change it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class RadialMenuView : DialogueView
    {
        [SerializeField]
        private Button showStory;

        [SerializeField]
        private Button showInventory;

        [SerializeField]
        private Button showSkills;

        [SerializeField]
        private Button showQuests;

        [SerializeField]
        private Button showHelp;

        [SerializeField]
        private Button showShipManifest;

        /// <summary>
        /// The order of this array defines the index passed to OnRadialMenuClick, so reordering it
        /// changes which action each slot triggers.
        /// </summary>
        [SerializeField]
        private Button[] radialButtons;

        /// <summary>
        /// Seconds that buttonDelayer stays set after a stick selection before ReleaseButtonDelay
        /// clears it again.
        /// </summary>
        private float buttonSpeed = 0.01f;
        private float directionX;
        private float directionY;
        private float disabledApha = 0.6f;
        private bool buttonDelayer;
        /// <summary>
        /// Added to the magnitude of any nonzero axis before rounding. For example, 0.2 becomes 0.6
        /// and rounds to 1, and 0.05 becomes 0.45 and rounds to 0, so small tilts still count as a
        /// direction.
        /// </summary>
        private float stickSensitivityGap = 0.4f;

        private void Start()
        {
            // Out of combat every slot is enabled. In combat the inventory slot is the only one
            // left enabled.
            bool isInCombatState = UIController is CombatController; 
            showInventory.GetComponent<RadialButtonView>().SetDisabled(false);
            showSkills.GetComponent<RadialButtonView>().SetDisabled(isInCombatState);
            showStory.GetComponent<RadialButtonView>().SetDisabled(isInCombatState);
            showQuests.GetComponent<RadialButtonView>().SetDisabled(isInCombatState);
            showHelp.GetComponent<RadialButtonView>().SetDisabled(isInCombatState);
            showShipManifest.GetComponent<RadialButtonView>().SetDisabled(isInCombatState);
        }

        public override void Show()
        {
            base.Show();
            // Moving to the last sibling makes the menu draw over the other children of its
            // parent.
            transform.SetAsLastSibling();

            SetDefaultSelectUI(null);
            SelectUI();
        }

        private void ReleaseButtonDelay()
        {
            buttonDelayer = false;
        }

        private void OnShowButtonReleased()
        {
            // lastSelected is the button last chosen by the stick. If that button is not in
            // radialButtons, the index passed on is -1.
            if (lastSelected != null)
                UIController.OnRadialMenuClick(GetIndexBySelection(lastSelected.GetComponent<Button>()));

            Hide();
        }

        private void OnShowButtonPressed()
        {
            if (isVisible)
            {
                return;
            }

            Show();
        }

        private void OnStickMove(Vector2 direction)
        {
            // A direction with no slot, or a slot that is not interactable, leaves the previous
            // selection in place.
            Button selectedButton = GetButtonByDirection(direction);
            if (selectedButton == null)
                return;
            if (!selectedButton.interactable)
                return;

            lastSelected = selectedButton.gameObject;
            selectedButton.Select();
        }

        private Button GetButtonByDirection(Vector2 direction)
        {
            Button selectedButton = null;

            // Exact compass matches on the rounded stick vector: up is story, up-right is skills,
            // down-right is ship manifest, down is help, down-left is quests and up-left is
            // inventory. Pure left or right, (-1,0) and (1,0), match nothing and return null.
            if (direction == new Vector2(0, 1))
                selectedButton = showStory;
            else if (direction == new Vector2(1, 1))
                selectedButton = showSkills;
            else if (direction == new Vector2(1, -1))
                selectedButton = showShipManifest;
            else if (direction == new Vector2(0, -1))
                selectedButton = showHelp;
            else if (direction == new Vector2(-1, -1))
                selectedButton = showQuests;
            else if (direction == new Vector2(-1, 1))
                selectedButton = showInventory;

            return selectedButton;
        }

        private int GetIndexBySelection(Button button)
        {
            // Linear search by reference equality. It returns -1 when the button is not in the
            // array.
            for (int i = 0; i < radialButtons.Length; i++)
                if (button.Equals(radialButtons[i]))
                    return i;
            return -1;
        }

        /// <summary>
        /// Left empty, and base is not called, so hiding a modal dialogue triggers no reaction in
        /// this menu.
        /// </summary>
        protected override void OnModalDialogueHide(DialogueView dialogue)
        {
        }

        protected override void Update()
        {
            base.Update();

            //Do not allow the Player to enter the Radial Menu menu if there is a tutorial message on the screen.
            if (ModalController.Instance.IsVisible())
            {
                return;
            }

            if (UIController.tutorialView.isVisible)
            {
                return;
            }

            if (UIController is MenuController)
            {
                return;
            }

            // The guards above come first, so RB is ignored under a modal, the tutorial or a
            // MenuController. Pressing RB and releasing it return early, so a stick move is not
            // processed in the same frame.
            if (InputManager.GetButtonDown("JoystickRB"))
            {
                OnShowButtonPressed();
                return;
            }

            if (InputManager.GetButtonUp("JoystickRB"))
            {
                OnShowButtonReleased();
                return;
            }

            // Stick input only matters while the menu is shown.
            if (!isVisible)
            {
                return;
            }

            // calculate the sensitive value needed to move to a given selection.
            float bonusX = InputManager.GetAxis("Horizontal");
            float bonusY = InputManager.GetAxis("Vertical");

            // Sign-preserving push away from zero, so negative tilts are handled the same as
            // positive ones. Zero stays zero, so an idle stick yields no direction.
            if (bonusX > 0)
                bonusX = bonusX + stickSensitivityGap;
            else if (bonusX < 0)
                bonusX = bonusX - stickSensitivityGap;

            if (bonusY > 0)
                bonusY = bonusY + stickSensitivityGap;
            else if (bonusY < 0)
                bonusY = bonusY - stickSensitivityGap;

            // get the input and round it to a number to get -1, 0 or 1.
            directionX = Mathf.RoundToInt(bonusX);
            // After the push, each axis rounds to -1, 0 or 1. A tilt of (0.7, -0.3), for example,
            // becomes (1.1, -0.7) and rounds to (1, -1), the ship manifest slot.
            directionY = Mathf.RoundToInt(bonusY);

            // generate the final selection direction.
            Vector2 selectionDirection = new Vector2(directionX, directionY);

            // input is pressed to select a button
            if (selectionDirection != Vector2.zero && !buttonDelayer)
            {
                // The flag is set before selecting and is cleared by the Invoke after buttonSpeed
                // seconds, so a held stick reselects at most once per delay.
                buttonDelayer = true;
                OnStickMove(selectionDirection);
                Invoke("ReleaseButtonDelay", buttonSpeed);
            }
        }
    }
}
