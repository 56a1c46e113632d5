/*
 * Picks the preferred input type and then leaves this screen. In Start, a plugged-in joystick
 * makes joystick the preference and the screen stays, waiting for input; otherwise scene 1 loads
 * at once. Update then waits for the first input: a Nintendo Switch, the joystick A button or any
 * key or mouse button. Each sets the preference and starts loading the menu scene.
 */
using UnityEngine;

namespace LorroRa
{
	public class InputSelectionController : UIController
	{
		/// <summary>
		/// Set by whichever Update branch starts the menu load, so the load coroutine starts only
		/// once and not again on later frames while the transition runs.
		/// </summary>
		private bool keyPressed;
		private SceneTransitionController sceneTransition;

        protected override void Awake()
        {
			sceneTransition = GetComponent<SceneTransitionController>();
        }

        protected override void Start()
        {
            // Only the joystick case returns, so the instant load below runs only when no joystick
            // is reported.
            if (MonoSingleton<SettingsManager>.Instance.IsJoystickPlugged())
            {
                MonoSingleton<SettingsManager>.Instance.IsJoystickPreferredInput = true;
                return;
            }

            sceneTransition.LoadSceneInstant(1);
        }

		protected override void Update()
		{
			if (keyPressed) return;

			if (MonoSingleton<SettingsManager>.Instance.IsNintendoSwitch())
			{
				Debug.Log("Nintendo Switch detected");
                MonoSingleton<SettingsManager>.Instance.IsJoystickPreferredInput = true;
				keyPressed = true;
				StartCoroutine(sceneTransition.LoadScene(Constants.MENU_SCENE));
				return;
			}

            if (InputManager.GetButtonDown("JoystickA"))
            {
                Debug.Log("A joystick button was detected");
                MonoSingleton<SettingsManager>.Instance.IsJoystickPreferredInput = true;
                keyPressed = true;
                StartCoroutine(sceneTransition.LoadScene(Constants.MENU_SCENE));
                return;
            }

            if (Input.anyKey) 
			{
				Debug.Log("A key or mouse click has been detected");
                MonoSingleton<SettingsManager>.Instance.IsJoystickPreferredInput = false;
                keyPressed = true;
				StartCoroutine(sceneTransition.LoadScene(Constants.MENU_SCENE));
				return;
			}
		}
	}
}
