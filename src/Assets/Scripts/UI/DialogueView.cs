/*
 * Base view for dialog panels: it shows and hides them through the Animator's "show" bool and can
 * also switch the GameObject on and off. It forwards selection events from its child UISelectable
 * elements. While the dialog is visible, it restores controller focus shortly after a tutorial,
 * radial menu or modal dialog closes. OnEnable and OnDisable add and remove the same
 * subscriptions, so a disabled panel gets no events. Focus goes to the last selected element if
 * set, else the default, and only when a joystick is active.
 */
using UnityEngine;
using System.Collections;

namespace LorroRa
{
    public class DialogueView : MonoBehaviour
    {
        public System.Action<GameObject> OnSelected;
        public System.Action<GameObject> OnDeselected;

        /// <summary>
        /// When CanTurnOff is false, Show and Hide only drive the animator and leave the GameObject
        /// active.
        /// </summary>
        public bool IsStackable = false;
        public bool CanTurnOff = true;
        public System.Action<DialogueView> OnDialogueHidden;

        /// <summary>
        /// Gathered once in Awake; selectables added later are not hooked by OnEnable.
        /// </summary>
        protected UISelectable[] selectableUIElements;
        protected GameObject defaultSelected = null;
        protected GameObject lastSelected = null;

        protected UIController UIController;

        protected bool IsDelayedSelect;

        protected Animator animator;

        public bool isVisible = false;

        public virtual void OnCloseButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            Hide();
        }

        protected virtual void Awake()
        {
            // Needs an object tagged "UIControllers" that has a UIController; otherwise Awake
            // throws.
            UIController = GameObject.FindGameObjectWithTag("UIControllers").GetComponent<UIController>();

            animator = GetComponent<Animator>();
            // Gathered in Awake, which runs before OnEnable, so the subscription loop has its
            // list.
            selectableUIElements = GetComponentsInChildren<UISelectable>();
        }

        /// <summary>
        /// Each += here has a matching -= in OnDisable; changing one side alone leaves handlers
        /// attached or missing.
        /// </summary>
        protected virtual void OnEnable()
        {
            foreach (var element in selectableUIElements)
            {
                element.OnSelected += OnSelect;
                element.OnDeselected += OnDeselect;
            }

            // Null checks let views used outside scenes with these dialogs still enable.
            if (UIController.tutorialView != null)
            {
                UIController.tutorialView.OnDialogueHidden += OnModalDialogueHide;
            }

            if (UIController.radialMenuView != null)
            {
                UIController.radialMenuView.OnDialogueHidden += OnModalDialogueHide;
            }

            if (ModalController.Instance != null)
            {
                ModalController.Instance.OnModalDialogueHidden += OnModalDialogueHide;
            }
        }

        protected virtual void OnDisable()
        {
            foreach (var element in selectableUIElements)
            {
                element.OnSelected -= OnSelect;
                element.OnDeselected -= OnDeselect;
            }

            if (UIController.tutorialView != null)
            {
                UIController.tutorialView.OnDialogueHidden -= OnModalDialogueHide;
            }

            if (UIController.radialMenuView != null)
            {
                UIController.radialMenuView.OnDialogueHidden -= OnModalDialogueHide;
            }

            if (ModalController.Instance != null)
            {
                ModalController.Instance.OnModalDialogueHidden -= OnModalDialogueHide;
            }
        }

        protected virtual void Update() { }

        /// <summary>
        /// The GameObject is activated before the animator flag is set, when CanTurnOff allows it.
        /// </summary>
        public virtual void Show()
        {
            if (CanTurnOff)
            {
                gameObject.SetActive(true);
            }

            isVisible = true;
            animator.SetBool("show", true);
        }

        public virtual void Hide()
        {
            // Raises a deselect with null so listeners drop any highlight before the panel closes.
            OnDeselect(null);
            // Clears the remembered focus, so the next SelectUI falls back to the default element.
            lastSelected = null;

            isVisible = false;
            animator.SetBool("show", false);

            foreach (var slot in GetComponentsInChildren<ItemSlotView>(true))
            {
                slot.ForceClearPointerHighlight();
            }

            // Raised before the object is deactivated; that deactivation runs OnDisable and
            // removes this view's own subscriptions.
            OnDialogueHidden?.Invoke(this);

            if (CanTurnOff)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same as Hide, but it keeps lastSelected and raises no OnDialogueHidden, so other views
        /// do not take it as a dialog closing and do not restore focus.
        /// </summary>
        public virtual void AutomaticHide()
        {
            OnDeselect(null);

            isVisible = false;
            animator.SetBool("show", false);

            foreach (var slot in GetComponentsInChildren<ItemSlotView>(true))
            {
                slot.ForceClearPointerHighlight();
            }

            if (CanTurnOff)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the name of the first clip playing on layer 0, or an empty string when there is
        /// no animator or no clip.
        /// </summary>
        public string GetCurrentAnimationState()
        {
            if (animator == null) { return string.Empty; }

            AnimatorClipInfo[] animatorClipInfos = animator.GetCurrentAnimatorClipInfo(0);

            if (animatorClipInfos.Length == 0) { return string.Empty; }

            return animatorClipInfos[0].clip.name;
        }

        protected virtual void OnSelect(GameObject gameObject)
        {
            // Selections are forwarded only while visible; deselections in OnDeselect always pass.
            if (!isVisible) { return; }
            OnSelected?.Invoke(gameObject);
        }

        protected virtual void OnDeselect(GameObject gameObject)
        {
            OnDeselected?.Invoke(gameObject);
        }

        protected virtual void OnModalDialogueHide(DialogueView dialogue)
        {
            if (!isVisible) { return; }

            // The 0.1 second delay gives the closing dialog time to finish before focus returns
            // here.
            StartCoroutine(SelectUIDelayed(0.1f));
        }

        protected void SetDefaultSelectUI(GameObject defaultGameObject)
        {
            defaultSelected = defaultGameObject;
        }

        protected void SetFallbackSelectUI(GameObject gameObject)
        {
            lastSelected = gameObject;
        }

        /// <summary>
        /// Prefers the element last selected over the default, which may be null.
        /// </summary>
        protected virtual void SelectUI()
        {
            SetSelectedUI(lastSelected != null ? lastSelected : defaultSelected);
        }

        protected virtual IEnumerator SelectUIDelayed(float time = 0.1f)
        {
            // IsDelayedSelect is true while the wait is pending.
            IsDelayedSelect = true;
            yield return new WaitForSeconds(time);
            SelectUI();
            IsDelayedSelect = false;
        }

        protected GameObject GetCurrentSelectedGameObject()
        {
            return UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        }

        /// <summary>
        /// Without a joystick the selection is only cleared, so no element stays highlighted for
        /// mouse or touch.
        /// </summary>
        protected void SetSelectedUI(GameObject gameObjectForSelection)
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                return;
            }

            // Clearing first makes the EventSystem send a fresh select, because it ignores a
            // request to select the object already selected.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObjectForSelection);
        }
    }
}
