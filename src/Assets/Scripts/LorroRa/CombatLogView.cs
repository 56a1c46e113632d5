/*
 * Keeps a scrolling combat log. Start clears the container, and CreateLog instantiates an entry
 * prefab and moves it first, so the newest text sits on top. While the VerticalRight axis is held,
 * the scrollbar shifts by 0.1 each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
	public class CombatLogView : MonoBehaviour
	{
		/*
		 * Variables
		 */
		public Transform logContainer;
		public GameObject combatLogEntryPrefab;
		public Scrollbar Scrollbar;
		/*
		 * Methods
		 */

		private void Start()
		{
			TransformHelper.RemoveChildren(logContainer);
		}

		public void CreateLog(string text)
		{
			GameObject log = Instantiate(combatLogEntryPrefab, logContainer);
			log.GetComponent<Text>().text = text;
			log.transform.SetAsFirstSibling();
		}
		/*
		 * Helper Methods
		 */
		private void Update()
		{
			// Scroll without scrollbar
			if (InputManager.GetAxis("VerticalRight") > 0)
			{
				OnScrollBotBtnClick();
				return;
			}

			if (InputManager.GetAxis("VerticalRight") < 0)
			{
				OnScrollTopBtnClick();
				return;
			}
		}
		private void OnScrollTopBtnClick()
		{
			Scrollbar.value -= 0.1f;
		}
		private void OnScrollBotBtnClick()
		{
			Scrollbar.value += 0.1f;
		}
	}
}
