/*
 * Wires the side control panel's buttons to the story controller, so each click opens the matching
 * view. Awake caches StoryController.Instance before Start adds the click listeners that call it.
 * Both methods ask the settings manager whether the device is handheld or a joystick is active. In
 * that case the notes button is hidden and never given a listener; otherwise it opens the notes
 * view like the others.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class ControlPanelView : MonoBehaviour
    {
        public Button showText;
        public Button inventory;
        public Button skills;
        public Button quests;
        public Button help;
        public Button ships;
        public Button notes;
        public Button menu;
        public Button bestiary;

        /// <summary>
        /// Holds the story controller singleton, cached in Awake. The listeners read this field
        /// when clicked, not when they are added.
        /// </summary>
        StoryController StoryController;

        protected virtual void Awake()
        {
            // Inside this class the name resolves to the StoryController type, so this reads the
            // static Instance and not the still-empty field.
            StoryController = StoryController.Instance;

            // Notes are hidden for handheld or joystick input; Start repeats the same check so a
            // hidden button gets no listener.
            if (SettingsManager.Instance.IsHandheldDevice() || SettingsManager.Instance.IsJoystickActive())
            {
                notes.gameObject.SetActive(false);
            }
        }

        protected virtual void Start()
        {
            showText.onClick.AddListener(() => { StoryController.OnShowStoryButtonClick(); });
            inventory.onClick.AddListener(() => { StoryController.OnShowCharacterSheetButtonClick(); });
            skills.onClick.AddListener(() => { StoryController.OnShowSpellsButtonClick(); });
            quests.onClick.AddListener(() => { StoryController.OnShowQuestsLogViewButtonClick(); });
            help.onClick.AddListener(() => { StoryController.OnShowTutorialLogButtonClick(); });
            ships.onClick.AddListener(() => { StoryController.OnShowShipManifestButtonClick(); });
            menu.onClick.AddListener(() => { StoryController.OnShowMainMenuClick(); });
            bestiary.onClick.AddListener(() => { StoryController.OnShowBestiaryView(); });

            // Mirrors the condition in Awake, so the notes listener exists only when the button
            // stayed visible.
            if (!SettingsManager.Instance.IsHandheldDevice() && !SettingsManager.Instance.IsJoystickActive())
            {
                notes.onClick.AddListener(() => { StoryController.OnShowNotesButtonClick(); });
            }
        }
    }
}
