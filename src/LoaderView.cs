/*
 * Runs a loading screen that starts hidden, loads a scene asynchronously and holds its activation
 * until the fill bar is nearly full, while showing a percentage and an animated dot suffix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace LorroRa
{
	public class LoaderView : MonoBehaviour
	{
		public Image fill;
		public Text text;
		public Text loadingLabel;
		[SerializeField]
		float frameRate;
		[SerializeField]
		int frameCount;
		float frameTimer;
		List<string> loadingPoints = new List<string>() { "", ".", "..", "..." };
		int currentFrame;
		bool isLoading;


		void Awake()
		{
			gameObject.SetActive(false);
		}

		void OnEnable()
		{
			transform.SetAsLastSibling();
			CursorManager.Instance.SetCursor(CursorType.Load);
		}

		public void LoadScene(int sceneIndex)
		{
			if (isLoading)
			{
				return;
			}
			StartCoroutine(InitLoadingScreen(SceneManager.LoadSceneAsync(sceneIndex)));
		}

		public IEnumerator InitLoadingScreen(AsyncOperation operation)
		{
			isLoading = true;
			//set scene to not automatically activate once its loaded
			operation.allowSceneActivation = false;
			// Checked once per frame; the scene activates only once fill.fillAmount reaches 0.98.
			while (fill.fillAmount < 0.98f)
			{
				yield return null;
			}
			operation.allowSceneActivation = true;
		}

		void Update()
		{
			if (isLoading == false)
			{
				return;
			}

			// Truncates, so a fill of 0.975 shows 97%.
			text.text = ((int)(fill.fillAmount * 100)).ToString() + "%";
			frameTimer -= Time.deltaTime;
			if (frameTimer <= 0)
			{
				frameTimer += frameRate;
				// frameCount must be 1 to 4 to index loadingPoints; leftover time is kept by
				// adding frameRate rather than resetting the timer.
				currentFrame = (currentFrame + 1) % frameCount;
				loadingLabel.text = "Charger" + loadingPoints[currentFrame];
			}
		}
	}
}
