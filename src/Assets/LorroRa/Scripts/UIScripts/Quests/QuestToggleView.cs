/*
 * Represents one quest row in the quest log. It shows "(difficulty) title", recolours the label
 * every frame from the quest's status, and shows a bullet while the quest is tracked. Selection
 * and clicks go to the log view reached through StoryController, which fills the quest body and
 * marks this row as the active tab. Scroll events go to the enclosing ScrollRect, so the list
 * still scrolls when the pointer is over a row.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa
{
    public class QuestToggleView : MonoBehaviour, IScrollHandler
    {
        private Color green = new Color32(63, 157, 57, 255);
        private Color white = new Color32(202, 161, 156, 255);
        private Color red = new Color32(236, 78, 46, 255);
        [HideInInspector] public Quest quest;
        public Text questLabel;
        public Image trackedBullet;
        private GamebookManager gm;

        private ScrollRect scrollView;

        void Awake()
        {
            gm = MonoSingleton<GamebookManager>.Instance;
            scrollView = GetComponentInParent<ScrollRect>();
        }

        void OnEnable()
        {
            // OnEnable subscribes and OnDisable unsubscribes, so the handler is attached once per
            // enabled period and is never left on a disabled row.
            GetComponent<UISelectable>().OnSelected += OnTabButtonSelect;
        }

        void OnDisable()
        {
            GetComponent<UISelectable>().OnSelected -= OnTabButtonSelect;
        }

        public void Init(Quest quest)
        {
            this.quest = quest;
            // The tracked bullet starts hidden and is set from the game state on the next Update.
            Setup(quest.title, quest.difficulty);
            SetTracked(false);
        }

        public void Setup(string title, string difficulty)
        {
            questLabel.text = "(" + difficulty + ") " + title;
            questLabel.color = white;
        }

        public void Setup()
        {
            // Used for the placeholder row of a location with no discovered quest. quest stays
            // null there, so Update keeps the bullet hidden.
            questLabel.text = "Aucune quête active";
            questLabel.color = white;
        }

        public void SetTracked(bool isTracked)
        {
            trackedBullet.gameObject.SetActive(isTracked);
        }

        private void Update()
        {
            if (quest == null)
            {
                SetTracked(false);
                return;
            }

            // Only Completed and Failed change the colour. Any other status keeps the colour set
            // by Setup.
            if (quest.GetQuestStatus(gm) == QuestStatus.Completed)
            {
                questLabel.color = green;
            }
            else if (quest.GetQuestStatus(gm) == QuestStatus.Failed)
            {
                questLabel.color = red;
            }

            SetTracked(gm.IsQuestTracked(quest.ink_knot));
        }

        public void OnTabButtonClick(GameObject clickedTab)
        {
            // prevent false select event when pointer enter after tab is unchecked
            if (!clickedTab.GetComponent<Toggle>().isOn)
            {
                return;
            }

            // The quest is read from the clicked object, which need not be this row, and the log
            // view then turns that toggle on and every other registered toggle off.
            StoryController.Instance.questsLogView.UpdateQuestBody(clickedTab.GetComponent<QuestToggleView>().quest);
            StoryController.Instance.questsLogView.SetQuestTabActive(clickedTab.GetComponent<Toggle>());
        }

        public void OnTabButtonSelect(GameObject clickedTab)
        {
            StoryController.Instance.questsLogView.UpdateQuestBody(clickedTab.GetComponent<QuestToggleView>().quest);
            StoryController.Instance.questsLogView.SetQuestTabActive(clickedTab.GetComponent<Toggle>());
        }

        public void OnQuestTogglePointerClick()
        {
            // The click sound plays only for an interactable toggle that is currently off, so
            // clicking the active tab or the placeholder row stays silent.
            if (GetComponent<Toggle>().isOn || !GetComponent<Toggle>().interactable)
                return;

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (scrollView != null)
                scrollView.OnScroll(eventData);
        }
    }
}
