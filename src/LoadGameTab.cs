/*
 * Represents one save entry in a load or save list, backed by a Toggle. The state setters use
 * SetIsOnWithoutNotify so they don't fire the toggle's listeners; with mouse input the active tab
 * also becomes non-interactable and the others interactable, while with a joystick interactability
 * is left alone. Selection events are forwarded only when a joystick is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa
{
	[RequireComponent(typeof(Toggle))]
	public class LoadGameTab : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		public string id;
		public Text saveTitle;
		public Text saveDesc;
		public Text saveLocation;
		public Text saveDateTime;
		public Text ironMan;
		public Image saveIcon;

		public System.Action<LoadGameTab> TabClicked;
		public System.Action<LoadGameTab> TabSelected;
		public System.Action<LoadGameTab> TabDeselected;
		public Toggle toggle;
		public bool isSaveTab = false;

		public void SetToggleInactiveButReady()
		{
			if (SettingsManager.Instance.IsJoystickActive() == false)
			{
				toggle.interactable = true;
			}
			toggle.SetIsOnWithoutNotify(false);
		}

		public void SetActive()
		{
			toggle.SetIsOnWithoutNotify(true);
			if (SettingsManager.Instance.IsJoystickActive() == false)
			{
				toggle.interactable = false;
			}
		}

		public void Init(string id, string title, string desc, string location, string time, Sprite icon, bool isIronman)
		{
			this.id = id;
			this.saveTitle.text = title;
			this.saveDesc.text = desc;
			this.saveLocation.text = location;
			this.saveDateTime.text = time;
			// Both fields get the icon, so the Image shows this sprite whichever of the two it
			// draws.
			this.saveIcon.overrideSprite = icon;
			this.saveIcon.sprite = icon;

			ironMan.gameObject.SetActive(isIronman);
		}

		public void OnTabClick(LoadGameTab clickedTab)
		{
			// Clicks that turn the toggle off raise nothing; with a joystick the toggle is
			// silently turned back on so the tab stays checked.
			if (clickedTab.toggle.isOn == false)
			{
				if (SettingsManager.Instance.IsJoystickActive() == true)
				{
					clickedTab.toggle.SetIsOnWithoutNotify(true);
				}
				return;
			}

			TabClicked?.Invoke(clickedTab);
		}

		public void UpdateNav(GameObject navObject, NavigationDirection navigationDirection)
		{
			toggle.UpdateNavigation(navObject, navigationDirection);
		}

		public void OnSelect(BaseEventData eventData)
		{
			if (!SettingsManager.Instance.IsJoystickActive())
			{
				return;
			}
			TabSelected?.Invoke(this);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			if (!SettingsManager.Instance.IsJoystickActive())
			{
				return;
			}
			TabDeselected?.Invoke(this);
		}
	}
}
