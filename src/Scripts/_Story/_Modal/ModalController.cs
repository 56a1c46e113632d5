/*
 * Creates a single modal view under the canvas tagged UICanvas and registers it in the dialogue
 * list of a StoryController or MenuController on the same GameObject. Callers pose questions
 * through the Choice overloads, and the modal's hidden event is rebroadcast through
 * OnModalDialogueHidden.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace LorroRa
{
    public class ModalController : MonoBehaviour
    {
        public static ModalController Instance;

        public Action<DialogueView> OnModalDialogueHidden;

        [SerializeField] private ModalView ModalViewPrafab;
        private                  ModalView Modal { get; set; }

        private Canvas canvas;

        private void Awake()
        {
            Instance = this;

            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            canvas = GameObject.FindGameObjectWithTag("UICanvas").GetComponent<Canvas>();

            if (Modal == null)
            {
                Modal = Instantiate(ModalViewPrafab, canvas.transform);
            }
            
            // Adding the modal to these lists lets the story and menu controllers count it among
            // their dialogues.
            if (GetComponent<StoryController>() != null)
            {
                GetComponent<StoryController>().dialogues.Add(Modal);
            }

            if (GetComponent<MenuController>() != null)
            {
                GetComponent<MenuController>().dialogues.Add(Modal);
            }
        }

        private void OnEnable()
        {
            // Depends on Modal having been created in Awake, which Unity runs before OnEnable.
            Modal.OnDialogueHidden += OnModalDialogueHide;
        }

        private void OnDisable()
        {
            Modal.OnDialogueHidden -= OnModalDialogueHide;
        }
        
        public void Choice(string question)
        {
            Modal.Choice(question, null);
        }

        /// <summary>
        /// A call with one action resolves here rather than to the overload below, so that action
        /// goes to the modal as its cancel event, not its yes event.
        /// </summary>
        public void Choice(string question, UnityAction cancelEvent)
        {
            Modal.Choice(question, cancelEvent);
        }

        public void Choice(string question, UnityAction yesEvent, UnityAction noEvent = null)
        {
            Modal.Choice(question, yesEvent, noEvent);
        }
        
        public void SetChoiceText(string text)
        {
            Modal.question.text = text;
        }

        public bool IsVisible()
        {
            // Counts as visible while the show animation is playing as well as once it has
            // finished.
            return Modal.isVisible || Modal.GetCurrentAnimationState().Equals("UIWindowShow");
        }

        public void Hide()
        {
            Modal.Hide();
        }

        public void OnModalDialogueHide(DialogueView dialogue)
        {
            // The question mark means nothing happens when no listener is attached.
            OnModalDialogueHidden?.Invoke(dialogue);
        }
    }
}
