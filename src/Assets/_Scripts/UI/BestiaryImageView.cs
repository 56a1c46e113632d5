/*
 * Fades an Image's material in by tweening its "_FadeAmount" float from 1 to 0. FloatTween reports
 * each value through OnChange into fadeInValue. Update advances the tween and writes that value to
 * the material while it runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class BestiaryImageView : MonoBehaviour {
        private Image image;
        private Material material;

        private FloatTween alphaTween = new FloatTween();
        private float fadeInValue = 1f;

        private void Awake () {
            image = GetComponent<Image>();
            material = image.material;
        }
        private void OnEnable () {
            alphaTween.OnChange += ChangeAlphaTween;
        }
        private void OnDisable () {
            alphaTween.OnChange -= ChangeAlphaTween;
        }
        private void Update () {
            alphaTween.Loop();
            if (alphaTween.tweening) {
                material.SetFloat("_FadeAmount",fadeInValue);
            }
        }
        private void SetInvisible () {
            fadeInValue = 1f;
            material.SetFloat("_FadeAmount",fadeInValue);
        }
        private void ChangeAlphaTween(float currentValue) {
            fadeInValue = currentValue;
        }
        public void FadeIn (float fadeTime = 0.66f) {
            // Resetting to fully faded first makes every call restart from 1, even if a fade is in
            // progress.
            SetInvisible();
            // The linear curve gives even progress: with the default 0.66 s, the value is about
            // 0.5 after 0.33 s.
            alphaTween.Tween(fadeInValue, 0f, fadeTime, AnimationCurve.Linear(0f, 0f, 1f, 1f));
        }
    }
}
