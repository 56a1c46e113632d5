/*
 * Builds and drives the quest log dialog. The left column holds one collapsible group per quest
 * list, and the right side shows the selected quest's title, description, rewards, status and
 * track buttons. RefreshView rebuilds the groups from questsDatabase, skips DLC lists that are not
 * available, and restores the previously active tab by its label text. Rows call back into
 * UpdateQuestBody and SetQuestTabActive. Selection listeners are removed before each rebuild and
 * added again after a short delay. Track and untrack act on whichever quest toggle is on, and the
 * right stick and the X and Y buttons drive scrolling and tracking while the dialog is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
    public class QuestsLogView : DialogueView
    {
        private Color green = new Color32(63, 157, 57, 255);
        private Color defaultColor = new Color32(38, 31, 31, 255);
        private Color red = new Color32(236, 78, 46, 255);

        /// <summary>
        /// Holds one entry per location group. Each QuestList supplies the id, title and quests,
        /// and its id also decides the DLC filtering in RefreshView.
        /// </summary>
        public List<QuestList> questsDatabase;
        public Transform leftColumnContentContainer;
        public QuestUIContainer questPrefab;
        /// <summary>
        /// Replaced on every RefreshView. The tab lookups below search only the toggles registered
        /// in these groups.
        /// </summary>
        public List<QuestUIContainer> questsUI;

        public Text title;
        public Text description;
        public Transform rewardsContainer;
        public GameObject rewardsText;
        public GameObject rewardsShards;
        public Text questStatus;
        public Image icon;
        public GameObject paperEmpty;

        public Sprite[] statuses;

        public ScrollRect scrollRect;
        public Scrollbar scrollbar;
        public CustomScrollbar customScrollbar;

        public Button trackButton;
        public Button untrackButton;
        public GameObject trackJoystickButton;
        public GameObject untrackJoystickButton;

        /// <summary>
        /// Invoked at the end of every RefreshView and after every track-button update, so
        /// listeners can refresh anything that depends on tracking.
        /// </summary>
        public Action OnQuestTrackStatusUpdated;

        /// <summary>
        /// Stores the label text of the last active tab, in the "(difficulty) title" form
        /// QuestToggleView writes. It survives rebuilds so RefreshView can reselect that tab, and
        /// OnDestroy clears it.
        /// </summary>
        private string activeTabQuestLabel;
        private GamebookManager gm;

        protected override void Awake()
        {
            base.Awake();
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        void Start()
        {
            RefreshView();
            // paperEmpty stays shown until SetQuestTabActive hides it. At Start no label is stored
            // yet, so RefreshView does not select a tab here.
            paperEmpty.SetActive(true);
        }

        public void RefreshView()
        {
            // Listeners come off first. Selectables outside the rebuilt column, such as the track
            // buttons, survive the rebuild, and without this step the delayed subscribe would
            // attach their handlers a second time.
            QuestSelectListenersUnsubscribe();

            TransformHelper.RemoveChildren(leftColumnContentContainer);
            questsUI = new List<QuestUIContainer>();
            var questUiCount = 0;

            foreach (QuestList questList in questsDatabase)
            {
                // do not show quests of DLCs that are not available
                if (!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC() && questList.id.Equals("akatsurai") ||
                    !MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC() && questList.id.Equals("feathered_lands") ||
                    !MonoSingleton<GamebookManager>.Instance.IsCastleOfLostSoulsDLC() && questList.id.Equals("castle_lost_souls"))
                {
                    continue;
                }

                QuestUIContainer questUI = Instantiate(questPrefab, leftColumnContentContainer);
                questUI.RefreshView(questList.quests, questList.title, questList.id);
                questsUI.Add(questUI);
                questUiCount++;
            }

            // Both track buttons and their joystick hints start disabled and come back only when
            // UpdateQuestBody runs for a selected quest.
            trackButton.interactable = false;
            untrackButton.interactable = false;
            trackJoystickButton.SetActive(false);
            untrackJoystickButton.SetActive(false);

            // The previous tab is restored only if a group exists and a label was stored. Matching
            // is by text, so two quests with the same title and difficulty resolve to the first
            // one found.
            if (questUiCount > 0 && activeTabQuestLabel != null)
            {
                SetQuestTabActive(GetTabByQuestLabel(activeTabQuestLabel));
                UpdateQuestBody(GetActiveQuestToggle().quest);
            }

            // Subscribing runs a short time later on whatever selectables exist by then.
            StartCoroutine(QuestSubscribeDelayed());

            OnQuestTrackStatusUpdated?.Invoke();
        }

        public IEnumerator QuestSubscribeDelayed()
        {
            yield return new WaitForSeconds(.01f);
            QuestSelectListenersSubscribe();
        }

        public void QuestSelectListenersSubscribe()
        {
            // Inactive children are included (true). The array becomes selectableUIElements, which
            // OnSelectScrollLeftArea and GetSelectedItemIndex use as the item order.
            var dialogueSelectables = GetComponentsInChildren<UISelectable>(true);
            selectableUIElements = dialogueSelectables;

            foreach (UISelectable selectable in dialogueSelectables)
            {
                // Each selectable gets the scroll handler plus the base class's OnSelected and
                // OnDeselected handlers.
                selectable.OnSelected += OnSelectScrollLeftArea;
                selectable.OnSelected += OnSelected;
                selectable.OnDeselected += OnDeselected;
            }
        }

        public void QuestSelectListenersUnsubscribe()
        {
            var dialogueSelectables = GetComponentsInChildren<UISelectable>(true);

            foreach (UISelectable selectable in dialogueSelectables)
            {
                selectable.OnSelected -= OnSelectScrollLeftArea;
                selectable.OnSelected -= OnSelected;
                selectable.OnDeselected -= OnDeselected;
            }
        }

        // Used to force scroll top from down
        private void OnSelectScrollLeftArea(GameObject gameObject)
        {
            // Maps the selected item's position to a scrollbar value. With 20 items, index 5 gives
            // 0.25 and index 17 gives 0.85, which is snapped to 1 so the last rows reach the end
            // of the range.
            var count = selectableUIElements.Length;
            var index = GetSelectedItemIndex(gameObject);

            // This return avoids dividing by zero when no selectables were collected.
            if (count == 0)
                return;

            var value = (float) index / count;

            if (value >= 0.8f)
                value = 1f;

            customScrollbar.UpdateScrollBarValue(value);
        }

        public override void OnCloseButtonClick()
        {
            base.OnCloseButtonClick();

            // After the base close, the story controller is asked to show the quest map hint.
            StoryController.Instance.Hint("hint_quest_map", 0.6f);
        }

        public void UpdateQuestBody(Quest quest)
        {
            title.text = quest.title;
            // The description comes through gm, so its text can depend on the current game state.
            description.text = quest.GetDescription(gm);

            // reset the content
            TransformHelper.RemoveChildren(rewardsContainer);

            // Rewards whose text contains "Pièces" use the shards prefab, and every other reward
            // uses the plain text prefab. Either instance must carry a Text component.
            foreach (string reward in quest.GetRewards())
            {
                var newRewardTextObj = reward.Contains("Pièces") ? Instantiate(rewardsShards, rewardsContainer) : Instantiate(rewardsText, rewardsContainer);
                newRewardTextObj.GetComponent<Text>().text = reward;
            }

            // set scrollbar to default position
            scrollRect.verticalNormalizedPosition = 1f;

            // Colour and outline are reset first, so only Completed and Failed keep the highlight
            // and every other status shows plain text.
            questStatus.color = defaultColor;
            questStatus.GetComponent<Outline>().enabled = false;

            // Any status not listed in these branches, such as Undiscovered, falls through to the
            // waiting text.
            if (quest.GetQuestStatus(gm) == QuestStatus.Completed)
            {
                questStatus.text = "Quête terminée";
                questStatus.color = green;
                questStatus.GetComponent<Outline>().enabled = true;
            }
            else if (quest.GetQuestStatus(gm) == QuestStatus.Failed)
            {
                questStatus.text = "Quête échouée";
                questStatus.color = red;
                questStatus.GetComponent<Outline>().enabled = true;
            }
            else if (quest.GetQuestStatus(gm) == QuestStatus.Updated)
            {
                questStatus.text = "Quête mise à jour";
            }
            else if (quest.GetQuestStatus(gm) == QuestStatus.Started)
            {
                questStatus.text = "Quête commencée";
            }
            else if (quest.GetQuestStatus(gm) == QuestStatus.Discovered)
            {
                questStatus.text = "Quête non acceptée";
            }
            else
            {
                questStatus.text = "Quête en attente";
            }

            ToggleTrackUntrackButtons(quest);
        }

        public void ToggleTrackUntrackButtons(Quest quest)
        {
            // For a given quest exactly one of the two buttons is interactable. Each joystick hint
            // shows only when its button applies and a joystick is active.
            trackButton.interactable = !gm.IsQuestTracked(quest.ink_knot);
            untrackButton.interactable = gm.IsQuestTracked(quest.ink_knot);
            trackJoystickButton.SetActive(!gm.IsQuestTracked(quest.ink_knot) && MonoSingleton<SettingsManager>.Instance.IsJoystickActive());
            untrackJoystickButton.SetActive(gm.IsQuestTracked(quest.ink_knot) && MonoSingleton<SettingsManager>.Instance.IsJoystickActive());

            // to update coin icon when removing quest
            OnQuestTrackStatusUpdated?.Invoke();
        }

        public override void Show()
        {
            // Rebuilds on every show so statuses and tracking match the current game state, then
            // picks a default selection after a delay.
            base.Show();
            RefreshView();
            StartCoroutine(SetDefaultSelectUIDelayed());
        }

        private IEnumerator SetDefaultSelectUIDelayed()
        {
            yield return new WaitForSeconds(0.2f);
            // After 0.2 s, the first Toggle of the first group under the left column becomes the
            // default selection.
            SetDefaultSelectUI(leftColumnContentContainer.GetComponentInChildren<QuestUIContainer>().GetComponentInChildren<Toggle>().gameObject);
            SelectUI();
        }

        private Toggle GetTabByQuestLabel(string questLabel)
        {
            // Searches the groups in order and returns the first toggle whose label text equals
            // questLabel, or null when none matches.
            for (int i = 0; i < questsUI.Count; i++)
            {
                for (int j = 0; j < questsUI[i].questToggles.Count; j++)
                {
                    if (questsUI[i].questToggles[j].questLabel.text.Equals(questLabel))
                    {
                        return questsUI[i].questToggles[j].GetComponent<Toggle>();
                    }
                }
            }

            return null;
        }

        public void SetQuestTabActive(Toggle tab)
        {
            var isJoyStickActive = MonoSingleton<SettingsManager>.Instance.IsJoystickActive();
            // A quest is about to be shown, so the empty paper is hidden.
            paperEmpty.SetActive(false);

            // The matching toggle is turned on without firing events and is interactable only
            // under joystick control, so with mouse input the active tab cannot be clicked again.
            // Every other toggle is turned off and made interactable.
            for (int i = 0; i < questsUI.Count; i++)
            {
                for (int j = 0; j < questsUI[i].questToggles.Count; j++)
                {
                    if (questsUI[i].questToggles[j].gameObject.Equals(tab.gameObject))
                    {
                        questsUI[i].questToggles[j].GetComponent<Toggle>().SetIsOnWithoutNotify(true);
                        questsUI[i].questToggles[j].GetComponent<Toggle>().interactable = isJoyStickActive;
                        activeTabQuestLabel = questsUI[i].questToggles[j].questLabel.text;
                    }
                    else
                    {
                        questsUI[i].questToggles[j].GetComponent<Toggle>().SetIsOnWithoutNotify(false);
                        questsUI[i].questToggles[j].GetComponent<Toggle>().interactable = true;
                    }
                }
            }
        }

        public void OnTrackQuestButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            // Acts on whichever toggle is on. With none on, only the click sound plays.
            var selectedQuestToggle = GetActiveQuestToggle();

            if (selectedQuestToggle == null)
            {
                return;
            }

            // Tracking is stored in gm under the quest's ink_knot, the same key each
            // QuestToggleView reads every frame for its bullet.
            gm.SetQuestTracked(selectedQuestToggle.quest.ink_knot, true);
            ToggleTrackUntrackButtons(selectedQuestToggle.quest);
        }

        public void OnUnTrackQuestButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            var selectedQuestToggle = GetActiveQuestToggle();

            if (selectedQuestToggle == null)
            {
                return;
            }

            gm.SetQuestTracked(selectedQuestToggle.quest.ink_knot, false);
            ToggleTrackUntrackButtons(selectedQuestToggle.quest);
        }

        private QuestToggleView GetActiveQuestToggle()
        {
            // Returns null when no registered toggle is on. SetQuestTabActive leaves at most one
            // registered toggle on, so normally there is a single match.
            QuestToggleView selectedQuestToggle = null;

            for (int i = 0; i < questsUI.Count; i++)
            {
                for (int j = 0; j < questsUI[i].questToggles.Count; j++)
                {
                    if (questsUI[i].questToggles[j].GetComponent<Toggle>().isOn)
                    {
                        selectedQuestToggle = questsUI[i].questToggles[j];
                        break;
                    }
                }
            }

            return selectedQuestToggle;
        }

        private int GetSelectedItemIndex(GameObject currentSelection)
        {
            // Counts only non-null entries before the match, so null slots do not shift later
            // indices. If the object is absent, the number of non-null entries is returned, which
            // with no nulls equals the array length and gives a scroll value of 1.
            var index = 0;

            foreach (UISelectable selectedItem in selectableUIElements)
            {
                if (selectedItem == null)
                    continue;

                if (selectedItem.gameObject.Equals(currentSelection))
                    return index;
                else
                    index++;
            }

            return index;
        }

        // scroll handling

        private void OnScrollTopBtnClick()
        {
            // Scrollbar.value is clamped to 0..1, so repeated steps stop at the ends. Update calls
            // these every frame the stick is held, moving 0.1 per frame.
            scrollbar.value -= 0.1f;
        }

        private void OnScrollBotBtnClick()
        {
            scrollbar.value += 0.1f;
        }

        protected override void Update()
        {
            base.Update();

            // Input is ignored while the dialog is hidden or while another dialog is stacked above
            // it.
            if (!isVisible)
                return;

            if (UIController.IsStackedDialogueVisible())
                return;

            // Only the first matching input acts each frame. A positive right-stick value raises
            // the scrollbar value, a negative one lowers it, and the stick takes precedence over
            // the X (untrack) and Y (track) buttons.
            if (InputManager.GetAxis("VerticalRight") > 0f)
            {
                OnScrollBotBtnClick();
            }
            else if (InputManager.GetAxis("VerticalRight") < 0f)
            {
                OnScrollTopBtnClick();
            }
            else if (InputManager.GetButtonDown("JoystickX"))
            {
                OnUnTrackQuestButtonClick();
            }
            else if (InputManager.GetButtonDown("JoystickY"))
            {
                OnTrackQuestButtonClick();
            }
        }

        private void OnDestroy()
        {
            // Clears the stored tab label so a new instance does not try to restore it.
            activeTabQuestLabel = null;
        }
    }
}
