/*
 * Runs a tabbed action bar whose tabs and tabContainers arrays pair by index. Start takes the
 * backpack from InventoryController, uses it as the last container and activates the first tab.
 */
namespace LorroRa
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ActionBarView : MonoBehaviour
    {
        /* Header */

        public Toggle[] tabs;
        public GameObject[] tabContainers;

        /* Private */

        private BackpackView backpack;


        /* Mono */

        void Start()
        {
            if (InventoryController.Instance != null)
            {
                backpack = InventoryController.Instance.backpack;
            }

            // Placing the bar one sibling before the backpack draws it just beneath the backpack
            // in the UI.
            transform.SetSiblingIndex(backpack.transform.GetSiblingIndex() - 1);

            tabContainers[tabContainers.Length - 1] = backpack.gameObject;
            this.SetTabActive(tabs[0]);
        }

        public void OnTabButtonClick(GameObject clickedTab)
        {
            // Toggles also fire when switching off; only the tab turning on is acted on.
            if (!clickedTab.GetComponent<Toggle>().isOn) return;
            this.SetTabActive(clickedTab.GetComponent<Toggle>());
        }

        public void OnTabPointerDown(GameObject clickedTab)
        {
            if (clickedTab.GetComponent<Toggle>().isOn || !clickedTab.GetComponent<Toggle>().interactable) return;
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
        }

        void SetTabActive(Toggle tab)
        {
            // The active tab is made non-interactable so it can't be clicked off. Containers are
            // hidden through CanvasGroup alpha rather than deactivated, so each one needs a
            // CanvasGroup.
            for (var i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].gameObject.Equals(tab.gameObject))
                {
                    tabs[i].isOn = true;
                    tabs[i].interactable = false;
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 1.0f;
                }
                else
                {
                    tabs[i].isOn = false;
                    tabs[i].interactable = true;
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
        }
    }
}
