/*
 * Shows personal notes in a text field that stays read-only until Edit is pressed. Save writes the
 * text to FileManager under "Notes", and Cancel reloads it from there. Edit mode is shown by
 * swapping which buttons are visible. StoryController keyboard shortcuts are turned off while
 * editing and turned back on whenever the view is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class PersonalNotesView : DialogueView
    {
        [Header("BUTTONS")]
        public Button cancelButton;
        public Button saveButton;
        public Button editButton;

        
       

        [Header("TEXTAREA")]
        //textArea that gonna be read/write
        public TMPro.TMP_InputField inputField;
        public Scrollbar scrollbar;


        // Start is called before the first frame update
        void Start()
        {
            LoadNotes();
            RefreshView(false);
        }
     
        /// <summary>
        /// The edit button's visibility doubles as the editing flag that IsEditing reads, so it
        /// must stay in step with the other buttons.
        /// </summary>
        void RefreshView(bool isEditting)
        {
            editButton.gameObject.SetActive(!isEditting);
            saveButton.gameObject.SetActive(isEditting);
            cancelButton.gameObject.SetActive(isEditting);
            
            inputField.interactable = isEditting;

            // Shortcuts are disabled only while the field accepts typing.
            StoryController.Instance.KeyboardShortcutsActive = !isEditting;
        }


        public string GetNotesText()
        {
            return inputField.text;
        }

        public override void Show()
        {
            base.Show();
            RefreshView(false);
        }

        //since this is text area, redifining onCloseButton to add verification
        public override void OnCloseButtonClick()
        {
            // Closing while editing asks whether to keep the changes. Yes stores them, no reloads
            // the saved notes, and both then close.
            if (IsEditing())
            {
                string message = "Attention ! Vos notes ont été modifiées, souhaitez-vous enregistrer les modifications ?";
                ModalController.Instance.Choice(message, () => 
                {
                    StoreNotes();
                    base.OnCloseButtonClick(); 
                }, ()=> 
                {
                    LoadNotes();
                    base.OnCloseButtonClick(); 
                });
            } else
            {
                base.OnCloseButtonClick();
            }
            
        }

        public override void Hide()
        {
            base.Hide();
            // Restores shortcuts even if the view was hidden in the middle of an edit.
            StoryController.Instance.KeyboardShortcutsActive = true;
        }

        public override void AutomaticHide()
        {
            base.AutomaticHide();
            StoryController.Instance.KeyboardShortcutsActive = true;
        }

        public void OnClickSaveButton()
        {
            RefreshView(false);
            StoreNotes();
            
        }
        public void OnClickCancelButton()
        {
            RefreshView(false);
            LoadNotes();
        }
        public void OnClickEditButton()
        {
            RefreshView(true);
        }




        bool IsEditing()
        {
            // Editing is inferred from the hidden edit button rather than from a separate flag.
            return !editButton.gameObject.activeSelf;
        }

        private void StoreNotes()
        {
            FileManager.Save(inputField.text, "Notes");
        }

        private void LoadNotes()
        {
            inputField.text = FileManager.Load<string>("Notes");
        }


    }

}
