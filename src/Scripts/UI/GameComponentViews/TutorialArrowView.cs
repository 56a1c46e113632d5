/*
 * A tutorial arrow that FadeIn shows by tweening its CanvasGroup alpha to 1 and Hide clears
 * instantly. Hide also stops a running fade. The arrow starts hidden from Awake. It moves to the
 * last sibling whenever it is enabled, so it draws above its siblings. While a CombatController
 * instance exists, a JoystickA press or left click hides the arrow if its alpha is above zero.
 * Otherwise Update advances the fade.
 */
using UnityEngine;

namespace LorroRa
{
    public class TutorialArrowView : MonoBehaviour {

        public FloatTween alphaTween = new FloatTween();

        public bool isVisible = false;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        public CanvasGroup canvasGroup
        {
            // The CanvasGroup is looked up again on every access, not cached.
            get { return GetComponent<CanvasGroup>(); }
        }

        void Awake()
        {
            alphaTween.OnChange += OnChangeAlphaTween;
            Hide();
        }

        public void Hide()
        {
            // The tween is stopped first, so a running fade-in cannot raise alpha again after the
            // arrow is hidden.
            if (alphaTween.tweening)
                alphaTween.Stop();

            canvasGroup.alpha = 0;
            isVisible = false;
        }

        private void OnEnable()
        {
            transform.SetAsLastSibling();
        }

        void SetOnTopLayer()
        {
            transform.SetAsLastSibling();
        }

        void OnChangeAlphaTween(float currentValue)
        {
            //set the alpha and apply it to the Image material
            canvasGroup.alpha = currentValue;
        }

        void OnChange(Vector2 currentValue)
        {
            rectTransform.anchoredPosition = currentValue;
        }

        void Update()
        {
            // Ocultarse al clickear en cualquier parte de la pantalla
            if (CombatController.Instance != null)
            {
                if (InputManager.GetButtonDown("JoystickA") || Input.GetMouseButtonDown(0))
                {
                    // Hiding depends on alpha being above zero, not on isVisible. An arrow that
                    // has only partly faded in is still hidden by the click.
                    if (canvasGroup.alpha > 0)
                    {
                        Hide();
                        return;
                    }
                }
            }

            //update showing and hiding fade tween
            if (alphaTween.tweening)
                alphaTween.Loop();
        }

        public void FadeIn(float time = 0.2f)
        {
            // isVisible becomes true as soon as the fade starts, before alpha reaches 1.
            isVisible = true;
            alphaTween.Tween(canvasGroup.alpha, 1f, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }

        void FadeOut()
        {
            isVisible = false;
            alphaTween.Tween(canvasGroup.alpha, 0f, 0.2f, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
    }
}
