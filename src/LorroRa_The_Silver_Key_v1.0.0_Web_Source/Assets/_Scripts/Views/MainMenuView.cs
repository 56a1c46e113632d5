/*
 * Holds the main menu buttons, forwards each button click to MenuController, and sets up gamepad
 * navigation and the default selection. The order of menuButtons matters: index 0 is returned as
 * the New Game button, and index 2 becomes interactable only when save storage reports a resume is
 * available.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class MainMenuView : MonoBehaviour
    {
        public List<Button> menuButtons;

        private void Start()
        {
            // only enable resume 
            menuButtons[2].interactable = MonoSingleton<GameSaveManager>.Instance.Storage.IsResumeAvailable();
        }

        /// <summary>
        /// Points the right-navigation target of every menu button at the given object, so moving
        /// right from any button lands there; UpdateLeftNav does the same for the left.
        /// </summary>
        public void UpdateRightNav(GameObject navRightObject)
        {
            foreach (Button button in menuButtons)
            {
                button.UpdateNavigation(navRightObject, NavigationDirection.Right);
            }
        }

        public void UpdateLeftNav(GameObject navLeftObject)
        {
            foreach (Button button in menuButtons)
            {
                button.UpdateNavigation(navLeftObject, NavigationDirection.Left);
            }
        }

        public void SetDefaultUISelected()
        {
            // Clearing first makes the EventSystem process a fresh selection even when the New
            // Game button is already selected, because selecting the same object again is ignored.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(GetNewGameButton().gameObject);
        }

        public Button GetNewGameButton()
        {
            return menuButtons[0];
        }


        public void OnOptionsButtonClick()
        {
            MenuController.Instance.OnOptionsButtonClick();
        }

        public void OnLoadGameButtonClick()
        {
            MenuController.Instance.OnLoadGameButtonClick();
        }

        public void OnQuitButtonClick()
        {
            MenuController.Instance.OnQuitButtonClick();
        }

        public void OnNewGameButtonClick()
        {
            MenuController.Instance.OnNewGameButtonClick();
        }

        public void OnResumeGameButtonClick()
        {
            MenuController.Instance.OnResumeGameButtonClick();
        }

        public void OnExtrasButtonClick()
        {
            MenuController.Instance.OnExtrasButtonClick();
        }
    }
}
