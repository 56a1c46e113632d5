/*
 * Represents one collapsible location group in the quest log. It shows the location title, creates
 * a row for each discovered quest, and opens or closes the row list. The open state is kept in
 * GamebookManager per location id: it is written when the location toggle is clicked and read back
 * on every rebuild, so it survives RefreshView. Collapsing hides the row container and flips the
 * arrow icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
    public class QuestUIContainer : MonoBehaviour
    {
        public QuestToggleView questTogglePrefab;
        /// <summary>
        /// Only real quest rows are added here, not the placeholder, so the log view's tab searches
        /// never match the placeholder.
        /// </summary>
        public List<QuestToggleView> questToggles;
        public Text locationTitle;
        public Transform container;
        public Image icon;
        private GamebookManager gm;
        private string locationId;

        void Awake()
        {
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        public void RefreshView(List<Quest> quests, string locationTitle, string locationId)
        {
            this.locationTitle.text = locationTitle;
            this.locationId = locationId;
            // Old rows are removed and the list is replaced, so calling RefreshView again does not
            // duplicate rows.
            TransformHelper.RemoveChildren(container);
            questToggles = new List<QuestToggleView>();

            foreach (Quest q in quests)
            {
                // allow quest to be seen only if discovered
                if (q.GetQuestStatus(gm) == QuestStatus.Undiscovered)
                {
                    continue;
                }

                QuestToggleView questToggleView = Instantiate(questTogglePrefab, container);
                // Rows start off without notifying, so no selection callback fires while the group
                // is being built.
                questToggleView.GetComponent<Toggle>().SetIsOnWithoutNotify(false);
                questToggleView.Init(q);
                questToggles.Add(questToggleView);
            }

            // set empty tab element if no quest was added
            if (questToggles.Count == 0)
            {
                // With no discovered quest, a single non-interactable placeholder row with the
                // empty-log text is shown instead.
                QuestToggleView questToggleView = Instantiate(questTogglePrefab, container);
                questToggleView.GetComponent<Toggle>().SetIsOnWithoutNotify(false);
                questToggleView.GetComponent<Toggle>().interactable = false;
                questToggleView.Setup();
                GetComponentInChildren<Toggle>().SetIsOnWithoutNotify(false);
            }
            
            // GetComponentInChildren returns the first Toggle in this object's hierarchy, used
            // here as the location toggle. Its state and the container's visibility are both
            // restored from the value stored for locationId.
            GetComponentInChildren<Toggle>().SetIsOnWithoutNotify(MonoSingleton<GamebookManager>.Instance.IsQuestToggleOn(locationId));
            SwitchToggle(MonoSingleton<GamebookManager>.Instance.IsQuestToggleOn(locationId));
        }

        public void SwitchToggle(bool isOn)
        {
            this.container.gameObject.SetActive(isOn);
            FlipIcon(isOn);
        }

        public void OnLocationTabClick(bool isOn)
        {
            SwitchToggle(isOn);
            // Selection moves back to the location toggle after 0.05 s, once the container has
            // been shown or hidden.
            StartCoroutine(SelectDelayed());
        }

        IEnumerator SelectDelayed()
        {
            yield return new WaitForSeconds(0.05f);
            InventoryController.Instance.UIController.SetSelectedUI(GetComponentInChildren<Toggle>().gameObject);
        }

        public void OnQuestParentLocationTogglePointerClick()
        {
            if (!GetComponentInChildren<Toggle>().interactable)
                return;

            var isOn = GetComponentInChildren<Toggle>().isOn;
            // Stores the toggle's current state under locationId so the next RefreshView restores
            // it, then plays the click sound.
            MonoSingleton<GamebookManager>.Instance.SetQuestToggleOnOff(locationId, isOn);
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
        }

        public void FlipIcon(bool up)
        {
            // Open shows the icon mirrored vertically (y scale -1), and closed shows it upright (y
            // scale 1).
            var yScale = up ? -1 : 1;
            icon.transform.localScale = new Vector3(1, yScale, 1);
        }
    }
}
