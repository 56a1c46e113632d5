namespace LorroRa
{
    /// <summary>
    /// Asks the name of a new save (LoadGameView's empty slot, through StoryController.OnSaveGameButtonClick),
    /// then saves the game under it.
    /// </summary>
    public class InputSaveNameView : InputDialogueView
    {
        protected override void Init()
        {
            label.text = "Entrez le nom de votre sauvegarde.";
        }

        protected override bool Validate(string input)
        {
            return !string.IsNullOrWhiteSpace(input);
        }

        public override void OnOKButtonClick()
        {
            // A press while the dialog is hidden or under an open modal saves nothing.
            if (!isVisible || ModalController.Instance.IsVisible())
            {
                return;
            }
            base.OnOKButtonClick();

            // Trimmed, so " Save 1 " is saved as "Save 1"; a blank name fails Validate.
            string saveName = input.text.Trim();
            if (!Validate(saveName))
            {
                // The dialog stays open for another try.
                ModalController.Instance.Choice("Veuillez saisir un nom pour votre sauvegarde.");
                return;
            }

            StoryController.Instance.SaveGame(saveName);
            OnCloseButtonClick();
        }
    }
}
