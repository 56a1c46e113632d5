/*
 * Plays the combat start, victory and defeat banners through Animator triggers and sounds, and
 * uses the banner text itself as the state that allows continuing. After victory or defeat, the
 * continue action exits combat, from either the button or the joystick A button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace LorroRa
{
	public class CombatAnnouncementView : MonoBehaviour
	{
		public Text title;
		public Button continueBtn;
		public Transform continueJoystickContainer;

		Animator animator;
		CanvasGroup canvasGroup;

		SettingsManager SettingsManager;
		private bool buttonDelayer;
		float buttonSpeed = 0.15f;

		/// <summary>
		/// Components are fetched in Start, so the Play methods need Start to have run first.
		/// </summary>
		void Start() {
			animator = GetComponent<Animator>();
			canvasGroup = GetComponent<CanvasGroup>();
			SettingsManager = MonoSingleton<SettingsManager>.Instance;
		}

		void Update() {
			// Polled every frame: the joystick hint shows only on a victory or defeat banner while
			// a joystick is active.
			continueJoystickContainer.gameObject.SetActive((title.text.Equals("VICTOIRE") || title.text.Equals("DÉFAITE")) && SettingsManager.IsJoystickActive());
			if (title.text.Equals("VICTOIRE") || title.text.Equals("DÉFAITE")) {
				// A press counts only once the banner is fully opaque; buttonDelayer then ignores
				// further presses for buttonSpeed seconds until ReleaseButtonDelay runs.
				if (InputManager.GetButtonDown("JoystickA") && canvasGroup.alpha == 1 && !buttonDelayer) {
					buttonDelayer = true;
					OnContinueButtonClick();
					Invoke("ReleaseButtonDelay", buttonSpeed);
				}
			}
		}

		void ReleaseButtonDelay() {
			buttonDelayer = false;
		}

		public void OnContinueButtonClick() {
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			CombatController.Instance.ExitCombat();
		}

		public void PlayFight() {
			title.text = "COMBAT";
			animator.SetTrigger("play");
		}

		/// <summary>
		/// Coroutine, so it must be run with StartCoroutine to wait before showing victory.
		/// </summary>
		public IEnumerator PlayVictoryDelay(float time = 0.5f) {
			yield return new WaitForSeconds(time);

			PlayVictory();
		}

		public void PlayVictory() {
			title.text = "VICTOIRE";
			animator.SetTrigger("playVictory");

			PlaySFXVictory();
		}

		public void PlayDefeat() {
			title.text = "DÉFAITE";
			animator.SetTrigger("playDefeat");

			PlaySfxDefeat();
		}

		public void PlaySFXFight() {
			MonoSingleton<SoundManager>.Instance.PlaySingle("Fight");
		}

		public void PlaySFXVictory() {
			// Music volume is set back to the saved setting before the victory or defeat sound
			// plays.
			MonoSingleton<SoundManager>.Instance.VolumeMusic(MonoSingleton<SettingsManager>.Instance.Settings.musicVolume);
			MonoSingleton<SoundManager>.Instance.PlaySingle("Victory");
		}

		public void PlaySfxDefeat() {
			MonoSingleton<SoundManager>.Instance.VolumeMusic(MonoSingleton<SettingsManager>.Instance.Settings.musicVolume);
			MonoSingleton<SoundManager>.Instance.PlaySingle("Defeat");
		}
	}
}
