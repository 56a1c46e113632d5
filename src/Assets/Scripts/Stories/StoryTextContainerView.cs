/*
 * Fades this object's CanvasGroup toward fully shown or hidden and records the requested state in
 * isVisible. Awake hooks the tween's OnChange to write the CanvasGroup alpha, and Update calls
 * Loop on the tween each frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LorroRa
{
	public class StoryTextContainerView : MonoBehaviour
	{
		public bool isVisible;

		public FloatTween alphaTween = new FloatTween();

		private CanvasGroup canvasGroup
		{
			get
			{
				return base.GetComponent<CanvasGroup>();
			}
		}

		private void Awake()
		{
			this.alphaTween.OnChange += this.OnChangeAlphaTween;
		}

		private void OnChangeAlphaTween(float currentValue)
		{
			this.canvasGroup.alpha = currentValue;
		}

		private void Update()
		{
			this.alphaTween.Loop();
		}

		public void FadeIn(float time = 0.4f)
		{
			// isVisible changes at once, before the fade finishes.
			this.isVisible = true;
			// Starting from the current alpha lets a new fade take over mid-fade without a jump.
			this.alphaTween.Tween(this.canvasGroup.alpha, 1f, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		public void FadeOut(float time = 0.2f)
		{
			this.isVisible = false;
			this.alphaTween.Tween(this.canvasGroup.alpha, 0f, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}
	}
}
