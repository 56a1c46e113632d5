/*
 * Shows each tutorial tip only once. ShowHint returns early if LocalStorage already records the
 * id. Otherwise it loads the tip from db, fills the title and content, and shows the dialogue as
 * the last sibling with the confirm button selected. A JoystickA press confirms the tip, unless a
 * modal is visible. So does a button click. Confirming closes the dialogue, raises
 * TutorialConfirmed with the id and stores the id, which blocks later ShowHint calls for that tip.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class TutorialModalView : DialogueView
    {
        private string id;
        public Text title;
        public Text content;
        public TutorialTipsList db;

        public System.Action<string> TutorialConfirmed;
        public System.Action TutorialShown;

        public Button confirmButton;

        override protected void Awake()
        {
            base.Awake();
            // This replaces any inspector value with the first Button found among the children.
            confirmButton = GetComponentInChildren<Button>();
        }

        override protected void Update()
        {
            base.Update();

            if (!isVisible) return;
            if (ModalController.Instance.IsVisible()) return;

            if (InputManager.GetButtonDown("JoystickA"))
            {
                OnConfirmationButtonClick();
                return;
            }
        }

        override public void Show()
        {
            base.Show();
            transform.SetAsLastSibling(); //Ensure it's the last one to allow interaction
            TutorialShown?.Invoke();
            SetDefaultSelectUI(confirmButton.gameObject);
            SelectUI();
        }

        public void OnConfirmationButtonClick()
        {
            // The order is: close first, then notify listeners with the id, then record the tip as
            // seen.
            OnCloseButtonClick();

            TutorialConfirmed?.Invoke(id);
            LocalStorage.SetTip(id);
        }

        public void HintDelayed(string id, float timeDelayed = 0.6f)
        {
            StartCoroutine(ShowDelayed(id, timeDelayed));
        }

        private System.Collections.IEnumerator ShowDelayed(string id, float timeDelayed = 0.6f)
        {
            // The shown-before check runs in ShowHint after the wait, so a tip recorded during the
            // delay is still skipped.
            yield return new WaitForSeconds(timeDelayed);
            ShowHint(id);
        }

        public void ShowHint(string id)
        {
            //Ya fue mostrado el tip antes? no mostrar
            if (LocalStorage.IsTipShown(id))
                return;

            TutorialTip tip = db.FindSkillByID(id);
            Set(id, tip.title.ToString(), tip.Desc);
            Show();
        }

        public void Set(string id, string title, string text)
        {
            this.id = id;
            // Underscores in the title become spaces; for example, "First_Steps" is displayed as
            // "First Steps".
            this.title.text = title.Replace('_',' ');
            this.content.text = text;
        }
    }
}
