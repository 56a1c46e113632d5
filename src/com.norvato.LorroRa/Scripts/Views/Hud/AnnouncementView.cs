/*
 * Queues announcements and plays them one at a time as a toast. Each one fades in, slides into
 * place, turns on a vfx object and plays a sound, is held for five seconds, then fades out. Update
 * advances both tweens, starts the next queued item once isAnimating is false, and keeps the view
 * as the last sibling while visible.
 */
namespace LorroRa
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;

    public class Announcement
    {
        public string title;
        public string description;
        public Sprite sprite;

        /// <summary>
        /// The default constructor gives empty strings and no sprite; the two-argument one has no
        /// sprite, which makes Init hide the icon.
        /// </summary>
        public Announcement() : this("", "", null) { }
        public Announcement(string title, string description, Sprite sprite)
        {
            this.title = title;
            this.description = description;
            this.sprite = sprite;
        }
        public Announcement(string title, string description) : this(title, description, null) { }
    }

    public class AnnouncementView : MonoBehaviour
    {
        public Text title;
        public Text description;
        public Image icon;
        public CanvasGroup cgIcon;
        public GameObject vfx;

        public Sprite moneyIcon;
        public Sprite bathIcon;

        /// <summary>
        /// The cast requires the view's transform to be a RectTransform.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                return (RectTransform)transform;
            }
        }

        /// <summary>
        /// Looked up on each access, so the object needs a CanvasGroup.
        /// </summary>
        public CanvasGroup canvasGroup
        {
            get
            {
                return GetComponent<CanvasGroup>();
            }
        }

        public bool isVisible;

        private bool isAnimating = false;

        public FloatTween alphaTween = new FloatTween();
        public Vector2Tween positionTween = new Vector2Tween();

        public Queue<Announcement> announcementQueue = new Queue<Announcement>();

        public void Init(Announcement announcement)
        {
            title.text = announcement.title;
            description.text = announcement.description;
            // Without a sprite, the icon is hidden through its CanvasGroup alpha and keeps its
            // previous sprite.
            if (announcement.sprite != null)
            {
                cgIcon.alpha = 1.0f;
                icon.sprite = announcement.sprite;
                icon.overrideSprite = announcement.sprite;
            }
            else
            {
                cgIcon.alpha = 0.0f;
            }
        }

        void Awake()
        {
            alphaTween.OnChange += OnChangeAlphaTween;
            positionTween.OnChange += OnChange;
            // Starts at alpha 0 with the vfx off.
            Hide();
        }

        void Hide()
        {
            canvasGroup.alpha = 0.0f;
            isVisible = false;
            vfx.SetActive(false);
        }

        void OnEnable()
        {
            transform.SetAsLastSibling();
        }

        void SetOnTopLayer()
        {
            transform.SetAsLastSibling();
        }

        void OnChangeAlphaTween(float currentValue)
        {
            canvasGroup.alpha = currentValue;
        }

        void OnChange(Vector2 currentValue)
        {
            rectTransform.anchoredPosition = currentValue;
        }

        void Update()
        {
            alphaTween.Loop();
            positionTween.Loop();

            // At most one announcement is dequeued per frame, and only when none is animating.
            if (announcementQueue.Count > 0 && !isAnimating)
            {
                Show(announcementQueue.Dequeue());
            }

            if (isVisible)
                SetOnTopLayer();
        }

        void FadeIn(float time = 0.2f)
        {
            isVisible = true;
            alphaTween.Tween(canvasGroup.alpha, 1.0f, time, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        }

        void FadeOut()
        {
            isVisible = false;
            alphaTween.Tween(canvasGroup.alpha, 0.0f, 0.2f, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        }

        /// <summary>
        /// Starts 200 units left of the current position and eases back to it over 0.5 s, for
        /// example from x = -200 to x = 0, so the view enters moving right.
        /// </summary>
        void SlideRight()
        {
            float time = 0.5f;
            Vector2 target = new Vector2(rectTransform.anchoredPosition.x - 200, rectTransform.anchoredPosition.y);
            positionTween.Tween(target, rectTransform.anchoredPosition, time, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        }

        void SlideLeft()
        {
            float time = 0.5f;
            Vector2 target = new Vector2(rectTransform.anchoredPosition.x - 200, rectTransform.anchoredPosition.y);
            positionTween.Tween(rectTransform.anchoredPosition, target, time, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        }

        /// <summary>
        /// Starts playing at once without checking isAnimating; enqueue onto announcementQueue to
        /// make items wait their turn.
        /// </summary>
        public void Show(Announcement announcement)
        {
            StartCoroutine(PlayAnimation(announcement));
        }

        public IEnumerator PlayAnimation(Announcement announcement)
        {
            isAnimating = true;
            Init(announcement);
            FadeIn();
            SlideRight();
            vfx.SetActive(true);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Magical UI 01");

            yield return new WaitForSeconds(5.0f);

            FadeOut();
            vfx.SetActive(false);
            // isAnimating is cleared as the fade-out begins, so the next queued item can start
            // during it, and its FadeIn tweens from whatever alpha the fade-out had reached.
            isAnimating = false;
        }
    }
}
