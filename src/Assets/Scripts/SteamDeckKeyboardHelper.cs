/*
 * While its input field is selected, reads both axes each frame and moves selection to the
 * configured top, bottom, right or left Selectable. The A button activates the field and calls
 * ShowKeyboard. Each move is deferred by buttonSpeed through Invoke, with the target held in
 * navTo. Moves are also blocked for buttonSpeed after the field gains focus. All input is ignored
 * while a stacked dialogue is visible.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa
{
    /// <summary>
    /// A simple class for virtual keyboard interaction on the Steam Deck.
    /// </summary>
    [RequireComponent(typeof(InputField))]
    public class SteamDeckKeyboardHelper : MonoBehaviour, IPointerClickHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Seconds used both for the block after selection and for the delay before a queued move.
        /// </summary>
        private float buttonSpeed = 0.15f;

        private UIController UIController;

        private InputField input;

        private bool inFocus;

        //button nav
        [SerializeField]
        private Selectable navTop;
        [SerializeField]
        private Selectable navBot;
        [SerializeField]
        private Selectable navRight;
        [SerializeField]
        private Selectable navLeft;
        private Selectable navTo;

        private bool buttonDelayer;

        void Awake()
        {
            UIController = ModalController.Instance.GetComponent<UIController>();
            input = GetComponent<InputField>();
        }

        private void Update()
        {
            if (!inFocus)
                return;

            if (UIController.IsStackedDialogueVisible())
            {
                return;
            }

            float h = InputManager.GetAxis("Vertical");
            float w = InputManager.GetAxis("Horizontal");

            HandleInput(h, navTop, navBot);
            HandleInput(w, navRight, navLeft);

            if (InputManager.GetButtonDown("JoystickA"))
            {
                input.ActivateInputField();
                input.FindSelectableOnUp();
                ShowKeyboard();
                return;
            }
        }

        private void HandleInput(float input, Selectable positiveNav, Selectable negativeNav)
        {
            if (buttonDelayer)
                return;

            // Positive input picks the first Selectable and negative input the second, so up and
            // right are positive. A null neighbour means no move that way.
            if (input > 0 && positiveNav != null)
            {
                PerformNavigation(positiveNav);
            }
            
            if (input < 0 && negativeNav != null)
            {
                PerformNavigation(negativeNav);
            }
        }

        private void PerformNavigation(Selectable nav)
        {
            navTo = nav;
            // Invoke works by method name, so renaming NavigateDelay breaks it. Several calls
            // before it fires all select the last stored navTo.
            Invoke("NavigateDelay", buttonSpeed);
        }

        void ReleaseButtonDelay()
        {
            buttonDelayer = false;
        }

        private void NavigateDelay()
        {
            if (navTo == null)
                return;

            navTo.Select();
        }

        private void ShowKeyboard()
        {
            Debug.LogWarning("Opening the Steam Deck keyboard.");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            ShowKeyboard();
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Cleared by ReleaseButtonDelay after buttonSpeed seconds, which is also invoked by
            // name.
            buttonDelayer = true;
            Invoke("ReleaseButtonDelay", buttonSpeed);
            inFocus = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            inFocus = false;
        }
    }
}
