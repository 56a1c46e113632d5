/*
 * Shows and hides a text element by tweening its CanvasGroup alpha, and raises printCompleted once
 * the text is fully shown. Render fades in over 0.5 seconds and Clear fades out over 0.4 seconds.
 * Awake subscribes the alpha handler, and Update calls Loop on the tween. Skip sets the alpha
 * straight to 1 and raises the event itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LorroRa
{
	[RequireComponent(typeof(CanvasGroup))]
	public class StoryTextView : MonoBehaviour
	{
		public Text Text
		{
			get
			{
				return base.GetComponentInChildren<Text>();
			}
		}

		private CanvasGroup canvasGroup
		{
			get
			{
				return base.GetComponent<CanvasGroup>();
			}
		}

		/// <summary>
		/// Does nothing here, so subclasses can override it.
		/// </summary>
		public virtual void SetIcon(string param)
		{
		}

		public UnityEvent PrintCompleted
		{
			get
			{
				return printCompleted;
			}
		}

		public void Skip()
		{
			this.canvasGroup.alpha = 1f;
			OnFadeInLineComplete();
		}

		private void OnFadeInLineComplete()
		{
			if (PrintCompleted != null) {
				PrintCompleted.Invoke();
			}
		}

		protected virtual void Start()
		{
		}

		/// <summary>
		/// Overrides must call base.Awake, or alpha changes are never applied.
		/// </summary>
		protected virtual void Awake()
		{
			this.alphaTween.OnChange += this.ChangeAlphaTween;
		}

		protected virtual void Update()
		{
			this.alphaTween.Loop();
		}

		private void ChangeAlphaTween(float currentValue)
		{
			this.canvasGroup.alpha = currentValue;

			// The event fires only when the reported value is exactly 1.0, so a fade-out never
			// raises it.
			if (currentValue == 1.0f) {
				OnFadeInLineComplete();
			}
		}

		public void Render()
		{
			this.FadeIn(0.5f);
		}

		public void Clear()
		{
			this.FadeOut(0.4f);
		}

		public void FadeIn(float fadeTime = 0.4f)
		{
			// Stops only coroutines started under this name; the fade itself runs through
			// alphaTween.
			base.StopCoroutine("FadeOut");
			this.alphaTween.Tween(this.canvasGroup.alpha, 1f, fadeTime, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		public void FadeOut(float fadeTime = 0.4f)
		{
			base.StopCoroutine("FadeIn");
			this.alphaTween.Tween(this.canvasGroup.alpha, 0f, fadeTime, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		public FloatTween alphaTween = new FloatTween();

		/// <summary>
		/// Serialized so listeners can be assigned in the Inspector.
		/// </summary>
		[SerializeField]
		[Tooltip("Event that's called when the text has finished printing.")]
		private UnityEvent printCompleted = new UnityEvent();
	}
}
