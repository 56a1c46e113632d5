/*
 * Animates a turn indicator's CanvasGroup alpha and anchored position with two tweens that Update
 * advances. FadeIn, FadeOut and Slide each start from the current value.
 */
namespace LorroRa
{
    using UnityEngine;

    public class ActiveTurnIconView : MonoBehaviour
    {

        public Vector2Tween tween = new Vector2Tween();
        public FloatTween alphaTween = new FloatTween();

        private CanvasGroup cg;
        private RectTransform rect;

        void Awake()
        {
            alphaTween.OnChange += OnAlphaChange;
            tween.OnChange += OnPositionChange;
        }

        /// <summary>
        /// cg and rect are cached here, so FadeIn, FadeOut and Slide can only be called after Start
        /// has run.
        /// </summary>
        void Start()
        {
            cg = GetComponent<CanvasGroup>();
            rect = GetComponent<RectTransform>();
        }

        void OnAlphaChange(float currentValue)
        {
            cg.alpha = currentValue;
        }

        void OnPositionChange(Vector2 currentValue)
        {
            transform.GetComponent<RectTransform>().anchoredPosition = currentValue;
        }

        /// <summary>
        /// Default durations are 0.2 s here, 0.5 s for FadeIn and 0.2 s for Slide, all on an
        /// ease-in-out curve from 0 to 1.
        /// </summary>
        public void FadeOut(float time = 0.2f)
        {
            alphaTween.Tween(cg.alpha, 0.0f, time, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        }

        public void FadeIn(float time = 0.5f)
        {
            alphaTween.Tween(cg.alpha, 1.0f, time, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        }

        public void Slide(Vector2 target, float time = 0.2f)
        {
            tween.Tween(rect.anchoredPosition, target, time, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));

        }

        void Update()
        {
            if (tween.tweening) tween.Loop();
            if (alphaTween.tweening) alphaTween.Loop();
        }
    }
}
