/*
 * Collapsible group of objective rows for one difficulty tier, with its collapsed state kept in
 * LocalStorage per tier. Awake collects the child ObjectiveViews, seeds the LocalStorage defaults
 * on first run, then applies the stored state. The collapse and expand buttons store the new state
 * and apply it again, and ToggleContainer writes it back once more, so the stored flag ends up
 * matching what is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public enum ObjectiveContainerType
    {
        EASY = 0,
        ADEPT = 1,
        MASTER = 2
    }

    public class ObjectivesSubsetView : MonoBehaviour
    {
        public Button collapseButton;
        public Button expandButton;

        public ObjectiveContainerType ObjectiveContainerType;
        public float height;

        private ObjectiveView[] objectives;

        private RectTransform rectTransform;

        private LayoutElement layoutElement;

        void Awake()
        {
            objectives = GetComponentsInChildren<ObjectiveView>();
            rectTransform = GetComponent<RectTransform>();
            layoutElement = GetComponent<LayoutElement>();

            // First run only: Easy starts expanded, Adept and Master collapsed. Setting the flag
            // stops later instances from overwriting choices the player has made.
            if (!LocalStorage.objectivesFirstTimeToggle)
            {
                LocalStorage.objectivesEasyToggle = false;
                LocalStorage.objectivesAdeptToggle = true;
                LocalStorage.objectivesMasterToggle = true;

                LocalStorage.objectivesFirstTimeToggle = true;
            }

            ToggleContainer(GetLocalStorageSettingByType());
        }

        /// <summary>
        /// A stored value of true means collapsed; a type not listed here counts as collapsed.
        /// </summary>
        private bool GetLocalStorageSettingByType()
        {
            switch (ObjectiveContainerType)
            {
                case ObjectiveContainerType.EASY:
                    return LocalStorage.objectivesEasyToggle;
                case ObjectiveContainerType.ADEPT:
                    return LocalStorage.objectivesAdeptToggle;
                case ObjectiveContainerType.MASTER:
                    return LocalStorage.objectivesMasterToggle;
                default:
                    return true;
            }
        }

        /// <summary>
        /// A type not listed here stores nothing.
        /// </summary>
        private void SetLocalStorageSettingByType(bool value)
        {
            switch (ObjectiveContainerType)
            {
                case ObjectiveContainerType.EASY:
                    LocalStorage.objectivesEasyToggle = value;
                    break;
                case ObjectiveContainerType.ADEPT:
                    LocalStorage.objectivesAdeptToggle = value;
                    break;
                case ObjectiveContainerType.MASTER:
                    LocalStorage.objectivesMasterToggle = value;
                    break;
            }
        }

        /// <summary>
        /// Starts from the expanded layout (full height, collapse button shown) and overrides it
        /// when collapsed. In that case the height becomes 0 for both the RectTransform and the
        /// LayoutElement, the expand button is shown and the rows are faded out.
        /// </summary>
        private void ToggleContainer(bool isCollapsed)
        {
            var size = rectTransform.sizeDelta;

            size.y = height;
            layoutElement.preferredHeight = height;

            collapseButton.gameObject.SetActive(true);
            expandButton.gameObject.SetActive(false);

            if (isCollapsed)
            {
                size.y = 0;
                layoutElement.preferredHeight = 0;

                collapseButton.gameObject.SetActive(false);
                expandButton.gameObject.SetActive(true);
            }

            foreach (var objective in objectives)
            {
                objective.SetVisible(!isCollapsed);
            }


            rectTransform.sizeDelta = size;


            SetLocalStorageSettingByType(isCollapsed);
        }

        public void OnCollapseButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();

            SetLocalStorageSettingByType(true);
            ToggleContainer(GetLocalStorageSettingByType());
        }

        public void OnExpandButtonClick()
        {
            SoundManager.Instance.PlayBtnClick();

            SetLocalStorageSettingByType(false);
            ToggleContainer(GetLocalStorageSettingByType());
        }
    }

}
