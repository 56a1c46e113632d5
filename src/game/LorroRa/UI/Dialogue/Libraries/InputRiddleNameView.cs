/*
 * Checks a typed answer against the riddle's accepted answers and moves the story on with the
 * result. OnOKButtonClick does nothing while the view is hidden or a modal is open, and asks again
 * on blank input. Otherwise it finds the ">>>ROLL" choice among the story's current choices,
 * compares the answer with each entry of the ink variable named by riddleID, closes the dialogue,
 * and hands both to StoryView.OnCompletedSkillCheck.
 */
using Ink.Runtime;
using UnityEngine;
using LorroRa.Helpers;

namespace LorroRa
{
    /// <summary>
    /// Takes the answer to a story riddle (StoryView's ">>>RIDDLE # riddle_var" line). The ink string variable
    /// riddle_var holds the accepted answers, comma separated; surrounding spaces don't matter.
    /// Ink "check" gets whether the answer was right, and the story goes on through the hidden ">>>ROLL" choice.
    /// </summary>
    public class InputRiddleNameView : InputDialogueView
    {
        /// <summary>
        /// Names the ink variable that IsAnswerRight reads; SetRiddleID must run before OK is
        /// pressed, or "default" is looked up.
        /// </summary>
        private string riddleID = "default";

        public void SetRiddleID(string riddleID)
        {
            this.riddleID = riddleID;
        }

        protected override void Init()
        {
            label.text = "Entrez votre réponse.";
        }

        protected override bool Validate(string input)
        {
            return !string.IsNullOrWhiteSpace(input);
        }

        public override void OnOKButtonClick()
        {
            if (!isVisible || ModalController.Instance.IsVisible())
            {
                return;
            }
            base.OnOKButtonClick();

            if (!Validate(input.text))
            {
                ModalController.Instance.Choice("Veuillez saisir une réponse.");
                return;
            }

            // The choice and the verdict are taken before OnCloseButtonClick, and the dialogue
            // closes even when no choice is found, in which case only a warning is logged.
            Choice choice = GetRiddleChoice();
            bool isAnswerRight = IsAnswerRight(input.text);
            OnCloseButtonClick();

            if (choice == null)
            {
                Debug.LogWarning("Riddle " + riddleID + " has no choice to go on with!");
                return;
            }
            StoryController.Instance.GetStoryView().OnCompletedSkillCheck(isAnswerRight, choice);
        }

        private Choice GetRiddleChoice()
        {
            var choices = MonoSingleton<GamebookManager>.Instance.story.currentChoices;
            foreach (Choice choice in choices)
            {
                if (choice.text.Trim().Equals(">>>ROLL"))
                {
                    return choice;
                }
            }
            return null;
        }

        private bool IsAnswerRight(string answer)
        {
            // A variable that is missing or not a string becomes null through the as cast and
            // counts as having no answers.
            string answers = MonoSingleton<GamebookManager>.Instance.GetValue(riddleID) as string;
            if (string.IsNullOrEmpty(answers))
            {
                Debug.LogWarning("Riddle " + riddleID + " has no answers in ink!");
                return false;
            }

            foreach (string rightAnswer in TextHelper.StringToList(answers))
            {
                // Both sides are trimmed, but the comparison is case-sensitive: against "soleil",
                // " soleil " matches but "Soleil" does not.
                if (rightAnswer.Trim().Equals(answer.Trim()))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
