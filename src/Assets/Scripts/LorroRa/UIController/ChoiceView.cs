/*
 * Shows one story choice button whose CanvasGroup alpha fades in and out through a FloatTween
 * advanced every frame in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Ink.Runtime;

namespace LorroRa
{
	/// <summary>
	/// The UI for a choice
	/// </summary>
	public class ChoiceView : MonoBehaviour
	{
		public FloatTween alphaTween = new FloatTween();

		[HideInInspector]
		public Button button;
		[HideInInspector]
		public Choice choice;

		public Text choiceText;
		public Image icon;

		CanvasGroup canvasGroup;
		RectTransform rectTransform;
		public bool isHidden;

		/// <summary>
		/// Starts fully transparent and not interactable, until Render or FadeIn brings it up.
		/// </summary>
		void Awake() {
			button = GetComponent<Button>();
			rectTransform = GetComponent<RectTransform>();
			canvasGroup = GetComponent<CanvasGroup>();
			alphaTween.OnChange += ChangeAlphaTween;

			button.interactable = false;
			canvasGroup.alpha = 0;
		}

		/// <summary>
		/// Loop advances the tween, whose OnChange writes the alpha; a non-interactable button gets
		/// a fixed muted text color each frame.
		/// </summary>
		void Update() {
			alphaTween.Loop();

			if (!button.interactable) {
				choiceText.color = new Color32(120, 102, 82, 255);
			}
		}

		void ChangePositionTween(Vector2 currentValue) {
			rectTransform.anchoredPosition = currentValue;
		}

		void ChangeAlphaTween(float currentValue) {
			canvasGroup.alpha = currentValue;
		}

		public void Render() {
			FadeIn(0.5f);
		}

		public void Clear() {
			FadeOut();
		}

		/// <summary>
		/// Tweens from the current alpha, so a fade-in that interrupts a fade-out carries on from
		/// where it stopped instead of jumping.
		/// </summary>
		public void FadeIn(float fadeTime = 0.4f) {
			StopCoroutine("FadeOut");
			alphaTween.Tween(canvasGroup.alpha, 1, fadeTime, AnimationCurve.EaseInOut(0, 0, 1, 1));
		}

		public void FadeOut(float fadeTime = 0.4f) {
			StopCoroutine("FadeIn");
			alphaTween.Tween(canvasGroup.alpha, 0, fadeTime, AnimationCurve.EaseInOut(0, 0, 1, 1));
		}

		public void UpdateNav(GameObject navObject, NavigationDirection navigationDirection) {
			button.UpdateNavigation(navObject, navigationDirection);
		}
	}
}
