/*
 * Fades a skip button in and out through its CanvasGroup alpha. Awake hooks the tween's change
 * event to write each value to the alpha. Update advances the tween every frame through Loop.
 * FadeIn and FadeOut set isVisible and start a new tween toward 1 or 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa {
    public class SkipButtonView : MonoBehaviour {

        public FloatTween alphaTween = new FloatTween();
        public bool isVisible = false;

        private CanvasGroup canvasGroup { get { return GetComponent<CanvasGroup>(); } }

        private void Awake() {
            alphaTween.OnChange += OnChangeAlphaTween;
        }

        private void OnChangeAlphaTween(float currentValue) {
            canvasGroup.alpha = currentValue;
        }

        private void Update () {
            alphaTween.Loop();
        }

        public void FadeIn() {
            isVisible = true;
            // The tween starts from the current alpha, so a fade begun mid-way through another one
            // carries on from where it is instead of jumping.
            alphaTween.Tween(
                canvasGroup.alpha,
                1f,
                0.4f,
                AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)
            );
        }

        public void FadeOut() {
            isVisible = false;
            alphaTween.Tween(
                canvasGroup.alpha,
                0f,
                0.2f,
                AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)
            );
        }

        public void OnClick() {
        }
    }
}
