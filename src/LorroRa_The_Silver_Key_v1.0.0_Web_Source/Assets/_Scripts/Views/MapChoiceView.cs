/*
 * Represents one travel destination on the world map, tied to a knot ID and a story choice.
 * MapView assigns the Ink choice and path, and it shows or hides the destination through
 * SetVisible. SetVisible drives button interactivity, the spark and question-mark effects and the
 * canvas alpha, and isVisible reads visibility back from that alpha. A click either travels at
 * once or, when the story view holds a loot chest with an artefact, asks for confirmation first;
 * travel hands this transform to PlayerController. Each frame, a visible choice's button is
 * disabled while dialogue is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Ink.Runtime;

namespace LorroRa
{
    [RequireComponent(typeof(CanvasGroup))]
    public class MapChoiceView : MonoBehaviour
    {
        // ===========================
        // Inspector fields
        // ===========================

        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private GameObject vfxOutline;

        [HideInInspector] public Button button;
        [HideInInspector] public Choice choice;
        public Text choiceText;
        public string knotID;
        [HideInInspector] public string pathToKnot;
        public AudioClip sfx;
        public bool isRandomEncounter;


        // ===========================
        // Private fields
        // ===========================

        private VFXFieldSparks vfxField;
        private VFXFieldQuestionMarks questionMarksField;
        private StoryController StoryController;

        // ===========================
        // Public properties
        // ===========================

        public bool isVisible
        {
            // Visibility depends on the alpha alone: SetVisible writes only 1 or 0, so any alpha
            // above 0 counts as visible.
            get{
                if (canvasGroup.alpha <= 0)
                {
                    return false;
                }
                return true;
            }
        }

        private void Awake()
        {
            button = GetComponentInChildren<Button>();
            vfxField = GetComponentInChildren<VFXFieldSparks>();
            questionMarksField = GetComponentInChildren<VFXFieldQuestionMarks>();
            StoryController = LorroRa.StoryController.Instance;
        }

        public void SetVisible(bool isVisible)
        {
            // No child Button was found in Awake, and in that case nothing else is touched.
            if (button == null)
            {
                return;
            }
            button.interactable = isVisible;
            vfxField.gameObject.SetActive(isVisible);
            // The selection outline is always cleared, whether the choice is being shown or
            // hidden.
            vfxOutline.SetActive(false);
            // Question marks show only on visible random encounters; sparks follow visibility
            // alone.
            questionMarksField.gameObject.SetActive(isVisible && isRandomEncounter);
            if (isVisible)
            {
                canvasGroup.alpha = 1;
            }
            else
            {
                canvasGroup.alpha = 0;
            }
        }

        public void TriggerChoice()
        {
            // Hides every map choice and hands pathToKnot to the story, then plays this choice's
            // sound.
            LorroRa.StoryController.Instance.GetMapView().HideAllMapChoices();
            LorroRa.StoryController.Instance.OnMapChoiceTriggered(pathToKnot);

            MonoSingleton<SoundManager>.Instance.PlayAudio(sfx);
        }

        public void OnClick()
        {
            // Check if user is leaving Commorant's camp with artefact
            // if user goes back to the map and chooses a different path to Hagharad (skipping the shopkeeper), then artefact reward must disappear! User must choose  "Continue..." to progress into the Market!
            if (LorroRa.StoryController.Instance.GetStoryView().StoryHasLootChestWithArtefact())
            {
                // On confirm, failed quests are checked before travelling; the cancel action is
                // null, so declining runs nothing here.
                ModalController.Instance.Choice("Vous êtes sur le point d'abandonner un artefact rare. Êtes-vous sûr de vouloir continuer ?",
                    () =>
                    {
                        MonoSingleton<GamebookManager>.Instance.CheckForFailedQuests();  // check quests before travel; this should be before we resume dialogue so that on the next step, any failed quests triggered are picked up
                        TravelToChoice();
                    }, null);
                return;
            }

            TravelToChoice(); // normal traveling; not leaving artefact behind
        }

        public void TravelToChoice()
        {
            string cityID = MonoSingleton<GamebookManager>.Instance.GetCityNameByKnotID(knotID);
            if (cityID == "Yellowport")
            {
                // The stored value is cast straight to int and written back incremented, so 2
                // becomes 3 each time a choice in that city is travelled to.
                int currentYellowportVistCount = (int)MonoSingleton<GamebookManager>.Instance.GetValue("yellowport_vists_counter");
                currentYellowportVistCount++;
                MonoSingleton<GamebookManager>.Instance.SetValue("yellowport_vists_counter", currentYellowportVistCount);
            }

            PlayerController.Instance.BeginMove(transform);
            // Blocks further clicks while the move starts.
            button.interactable = false;
        }

        public void OnPointerEnter()
        {
            if (!isVisible)
            {
                return;
            }
            // Random encounters keep their sparks while hovered; other choices hide the sparks on
            // enter and restore them on exit.
            if (isRandomEncounter)
            {
                return;
            }
            vfxField.gameObject.SetActive(false);
        }

        public void OnPointerExit()
        {
            if (!isVisible)
            {
                return;
            }
            if (isRandomEncounter)
            {
                return;
            }
            vfxField.gameObject.SetActive(true);
        }

        public void OnPointerSelect()
        {
            // The outline marks gamepad selection only, so it stays off for mouse users;
            // OnPointerDeselect clears it regardless of input mode.
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                return;
            }

            vfxOutline.SetActive(true);
        }

        public void OnPointerDeselect()
        {
            vfxOutline.SetActive(false);
        }
        
        private void Update()
        {
            if (!isVisible)
            {
                return;
            }

            bool dialogueVisible = LorroRa.StoryController.Instance.IsDialogueVisible();
            // Writes only when the two are out of sync, keeping the button the inverse of dialogue
            // visibility: with dialogue shown and the button interactable, the button becomes
            // non-interactable.
            if (button.interactable == dialogueVisible)
            {
                button.interactable = !dialogueVisible;
            }
        }

    }
}
