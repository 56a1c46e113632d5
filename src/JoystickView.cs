/*
 * Shows a sidebar of controller button hints whose visibility lives in a CanvasGroup's alpha and
 * is saved to LocalStorage. JoystickLB toggles it while no dialogue is shown, and dialogue show
 * and hide events refresh, after a short delay, whether the B button hint appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
	[RequireComponent(typeof(CanvasGroup))]
	public class JoystickView : MonoBehaviour
	{
		public JoystickButton buttonRB;
		public JoystickButton buttonMenu;
		public JoystickButton buttonA;
		public JoystickButton buttonB;
		public JoystickButton buttonDpad;
		public JoystickButton buttonRightStick;
		UIController UIController;
		CanvasGroup cg;

		void Awake()
		{
			// Story and combat scenes each supply the controller; the story one wins when both
			// exist.
			if (StoryController.Instance != null)
			{
				UIController = StoryController.Instance;
			}
			else
			{
				UIController = CombatController.Instance;
			}

			cg = GetComponent<CanvasGroup>();
		}

		void Start()
		{
			// Sets the initial B button state as if a dialogue event had arrived.
			ToggleVisibility(null);
			SetVisible(LocalStorage.IsJoystickSidebarVisible);
		}

		void OnEnable()
		{
			UIController.OnDialogueHidden += OnDialogueHide;
			UIController.OnDialogueShown += OnDialogueShow;
		}

		void OnDisable()
		{
			UIController.OnDialogueHidden -= OnDialogueHide;
			UIController.OnDialogueShown -= OnDialogueShow;
		}

		void Update()
		{
			if (UIController.IsStackedDialogueVisible())
			{
				return;
			}
			if (UIController.IsDialogueVisible())
			{
				return;
			}

			if (InputManager.GetButtonDown("JoystickLB"))
			{
				SetVisible(!IsVisible());
			}
		}

		bool IsVisible()
		{
			return cg.alpha > 0;
		}

		void SetVisible(bool isVisible)
		{
			float alpha = 0;
			if (isVisible == true)
			{
				alpha = 1;
			}
			cg.alpha = alpha;
			LocalStorage.IsJoystickSidebarVisible = isVisible;
		}

		void OnDialogueShow(DialogueView dialogueView)
		{
			ToggleVisibility(dialogueView);
		}

		void OnDialogueHide(DialogueView dialogueView)
		{
			ToggleVisibility(dialogueView);
		}

		void ToggleVisibility(DialogueView dialogueView)
		{
			StartCoroutine(ToggleDelayed(dialogueView));
		}

		IEnumerator ToggleDelayed(DialogueView dialogueView)
		{
			// The dialogue state is read 0.15 s after the event, not at the moment it fires.
			yield return new WaitForSeconds(0.15f);
			bool isDialogueVisible = UIController.IsDialogueVisible();
			buttonB.gameObject.SetActive(isDialogueVisible);
			if (CombatController.Instance != null)
			{
				// In combat the menu hint is relabelled as quit.
				buttonMenu.SetText("QUIT");
			}
		}
	}
}
