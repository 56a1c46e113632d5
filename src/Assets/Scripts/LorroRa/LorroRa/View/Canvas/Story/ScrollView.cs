/*
 * Controls the story text scroll area. LateUpdate clamps the content between 0 and maxY and fades
 * the skip button when the bottom, where choices sit, comes into view. Two Vector2Tweens animate
 * the content's anchoredPosition for ScrollToBottom and ScrollUp, and Update advances them with
 * Loop unless the right stick is moving the scrollbar that frame. maxY is recomputed only in
 * ClampScrollArea, so tween targets use the value from the previous LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class ScrollView : MonoBehaviour
    {
        private ScrollRect _scrollRect;
        /// <summary>
        /// The fraction of the new content height that ScrollUp actually moves by.
        /// </summary>
        [SerializeField]
        private float scrollOffsetMultiplier = 0.91f;
        public RectTransform contentRect;
        public SkipButtonView skipBtn;
        public StoryView storyView;
        public Scrollbar scrollbar;
        /// <summary>
        /// Drives ScrollUp. Its OnChange writes straight to the content position.
        /// </summary>
        public Vector2Tween tween = new Vector2Tween();
        /// <summary>
        /// Separate from tween, so a ScrollToBottom and a ScrollUp animation can be running at the
        /// same time.
        /// </summary>
        public Vector2Tween scrollToBottomTween = new Vector2Tween();

        // should avoid camp joystic going beyond max and min content height.
        private float maxY;
        private float minY;
        /// <summary>
        /// The reference height that the joystick scroll speed is scaled against in
        /// GetAdjustedScrollSpeed.
        /// </summary>
        private float maxContentHeight = 2000f;
        /// <summary>
        /// The last known state of whether the bottom of the content is in view.
        /// ManageScrollToBotBtn fades the button only when this changes.
        /// </summary>
        private bool isChoiceContainerVisible;
        private bool isJoystickActive;

        /// <summary>
        /// Fetched lazily and cached, so it works even if accessed before Awake.
        /// </summary>
        public ScrollRect scrollRect
        {
            get
            {
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponent<ScrollRect>();
                }

                return _scrollRect;
            }
        }

        public bool ContentLargerThanArea
        {
            get
            {
                // Compares the scrolled content's height with the visible area's height. The
                // content must be taller before scrolling, clamping and tweening apply.
                return scrollRect.content.rect.height > contentRect.rect.height;
            }
        }

        private void Awake()
        {
            tween.OnChange += OnChange;
            scrollToBottomTween.OnChange += OnScrollToBottomChange;
        }

        private void Start()
        {
            // Read once. Changing the joystick setting later does not affect the scroll speed of
            // this instance.
            isJoystickActive = MonoSingleton<SettingsManager>.Instance.IsJoystickActive();
        }

        private void OnChange(Vector2 currentValue)
        {
            scrollRect.content.anchoredPosition = currentValue;
        }

        private void OnScrollToBottomChange(Vector2 currentValue)
        {
            scrollRect.content.anchoredPosition = currentValue;
        }

        public void ResetContent()
        {
            // Collapses the content to zero height and returns to the top before new text is
            // added.
            scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, 0);
            scrollRect.content.anchoredPosition = new Vector2(0, 0);
        }

        public void ScrollToBottom(float time = 0.8f)
        {
            if (!ContentLargerThanArea)
            {
                return;
            }

            // A running scroll-to-bottom tween is not restarted, so repeated calls do not reset
            // its timing.
            if (scrollToBottomTween.tweening)
            {
                return;
            }

            Vector2 finalValue = new Vector2(scrollRect.content.anchoredPosition.x, maxY);
            scrollToBottomTween.Tween(scrollRect.content.anchoredPosition, finalValue, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        }

        public void ScrollUp(float contentHeight, float time = 1f)
        {
            if (!ContentLargerThanArea)
            {
                return;
            }

            Vector2 finalValue = scrollRect.content.anchoredPosition;

            // do not scroll if content height is less than or equal minHeight.
            float minHeight = 50f;
            float containerHeight = contentRect.rect.height;
            // Worked example: with a 600-high visible area, a contentHeight of 400 moves 364 units
            // after the 0.91 multiplier. A contentHeight of 900 is capped at 600 and moves 546.
            // Anything at or below 50 does not scroll.
            float offsetHeight = Mathf.Clamp(contentHeight, 0, containerHeight);

            if (offsetHeight <= minHeight)
            {
                return;
            }

            finalValue.y += offsetHeight * scrollOffsetMultiplier;

            tween.Tween(scrollRect.content.anchoredPosition, finalValue, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        }

        private void LateUpdate()
        {
            // Clamping runs before the button update, so the bottom test uses the clamped position
            // and a fresh maxY.
            ClampScrollArea();
            ManageScrollToBotBtn();
        }

        // allow story controller to access current criteria and set it to bypass visibilty checks.
        public void ManageScrollToBotBtn(bool isStateIgnored = false)
        {
            if (storyView.isTextAnimated)
            {
                // Hidden instantly with alpha 0 while text is still animating, and none of the
                // tracked state is updated.
                skipBtn.GetComponent<CanvasGroup>().alpha = 0;
                return;
            }

            bool shouldUpdateButtonState = false;
            // The bottom counts as visible within 10 units of maxY, or when all content fits. With
            // maxY at 900, y = 891 gives -1 and counts as visible, while y = 880 gives 10 and does
            // not.
            bool _isChoiceContainerVisible = maxY - scrollRect.content.anchoredPosition.y - 10f < Mathf.Epsilon || !ContentLargerThanArea;

            // With isStateIgnored the fade is forced even if the state did not change. Otherwise
            // it is sent only on a transition, so FadeIn and FadeOut are not repeated every frame.
            if (isStateIgnored)
            {
                isChoiceContainerVisible = _isChoiceContainerVisible;
                shouldUpdateButtonState = true;
            }
            else
            {
                if (isChoiceContainerVisible != _isChoiceContainerVisible)
                {
                    isChoiceContainerVisible = _isChoiceContainerVisible;
                    shouldUpdateButtonState = true;
                }
            }

            if (!shouldUpdateButtonState)
            {
                return;
            }

            if (isChoiceContainerVisible)
            {
                skipBtn.FadeOut();
            }
            else
            {
                skipBtn.FadeIn();
            }
        }

        private void ClampScrollArea()
        {
            // Drag scrolling is disabled when the content fits the area.
            scrollRect.vertical = ContentLargerThanArea;
            if (ContentLargerThanArea)
            {
                minY = 0;
                // Content 1500 high in a 600-high area gives maxY = 900, so y is kept within
                // 0..900.
                maxY = scrollRect.content.rect.height - contentRect.rect.height;
                float y = Mathf.Clamp(scrollRect.content.anchoredPosition.y, minY, maxY);
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, y);
                // Zeroes any velocity that still pushes past a limit, so inertia cannot keep
                // fighting the clamp.
                if (scrollRect.content.anchoredPosition.y >= maxY && scrollRect.velocity.y > 0)
                {
                    scrollRect.velocity = new Vector2(scrollRect.velocity.x, 0);
                }
                else if (scrollRect.content.anchoredPosition.y <= minY && scrollRect.velocity.y < 0)
                {
                    scrollRect.velocity = new Vector2(scrollRect.velocity.x, 0);
                }
            }
        }

        private void Update()
        {
            // classic joystick to scroll the description panel up and down.

            if (InputManager.GetAxis("VerticalRight") > 0)
            {
                // A positive stick value calls the bottom handler, which raises the scrollbar
                // value. A negative value lowers it. The early returns skip tween updates on
                // frames when the stick is moving.
                OnScrollBotBtnClick();
                return;
            }
            else if (InputManager.GetAxis("VerticalRight") < 0)
            {
                OnScrollTopBtnClick();
                return;
            }

            if (scrollToBottomTween.tweening)
                scrollToBottomTween.Loop();

            if (tween.tweening)
                tween.Loop();
        }

        private void OnScrollTopBtnClick()
        {
            // Both stick handlers do nothing while the story view is hidden.
            if (!storyView.isVisible)
            {
                return;
            }

            scrollbar.value -= GetAdjustedScrollSpeed();
        }

        private void OnScrollBotBtnClick()
        {
            if (!storyView.isVisible)
            {
                return;
            }

            scrollbar.value += GetAdjustedScrollSpeed();
        }

        private float GetAdjustedScrollSpeed(float value = 0.01f)
        {
            float adjustedScrollSpeed = value;

            if (isJoystickActive)
            {
                // With the joystick active, the step scales inversely with content height. Content
                // 1000 high gives 0.01 / 0.5 = 0.02, and content 4000 high gives 0.005, so short
                // text scrolls in larger steps.
                float percentVisible = scrollRect.content.rect.height / maxContentHeight;
                adjustedScrollSpeed = value / percentVisible;
            }

            return adjustedScrollSpeed;
        }
    }
}
