/*
 * Runs the character-creation screen. Profession arrows and the gender selector fire animator
 * triggers. When the slide ends, OnSlideAnimationComplete either reapplies the prop visuals or
 * rebuilds the whole screen through Init. Init fills the stats, portraits, prop selector options,
 * default name and starting skills, and it remembers the character. OnCreateButtonClick checks the
 * difficulty toggles and any existing Ironman save. SaveCharacterAndLoadStory then resets the
 * gamebook, writes the player, props and mode flags, stores a fresh resume save and loads the
 * story.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Ink.Runtime;
using LorroRa.Story;

namespace LorroRa {
    public class CharacterCreationScreenView : DialogueView {
        public Text charismaValue;
        public Text combatValue;
        public Text magicValue;
        public Text sanctityValue;
        public Text scoutingValue;
        public Text thieveryValue;
        public Text backgroundText;
        public Text attackPowerValue;
        public Text defenceValue;
        public Text staminaValue;

        public Scrollbar scrollbar;
        
        public SkillView[] startingSkills;
        public Text[] startingSkillsDesc;
        
        public const int LEFT = 0;
        public const int MID = 1;
        public const int RIGHT = 2;

        public SelectorLoopView profession;
        public SelectorLoopView prop1;
        public SelectorLoopView prop2;
        public SelectorLoopView prop3;
        public SelectorLoopView prop4;

        public SelectorView gender;

        /// <summary>
        /// Holds the last character passed to Init; saving reads its stats, profession id and
        /// money.
        /// </summary>
        Character character;
        public InputField nameInput;
        public DifficultySelectorView[] difficultyToggles;
        public DifficultySelectorView legacyToggle;

        public Character[] characters;
        /// <summary>
        /// Holds the default name from Init; when saving, it is replaced by the typed name unless
        /// the field is empty.
        /// </summary>
        private string characterName;

        /// <summary>
        /// Set by a prop selector so that the next slide completion only reapplies prop visuals
        /// instead of running Init; UpdateCharacterVisuals clears it.
        /// </summary>
        bool isSelectorClicked;

        private CharacterController CharacterController;

        void Start() {
            CharacterController = CharacterController.Instance;
        }

        protected override void OnEnable() {
            base.OnEnable();
            // The toggle at index 2 shows a difficulty hint when clicked. difficultyToggles needs
            // at least four entries, since OnCreateButtonClick reads indexes 0 to 3.
            difficultyToggles[2].OnDifficultyClick += OnClassicDifficultyClicked;
        }
        protected override void OnDisable() {
            base.OnDisable();
            difficultyToggles[2].OnDifficultyClick -= OnClassicDifficultyClicked;
        }
        
        /// <summary>
        /// Gamepad input is handled only while the view is visible and no stacked dialogue is open.
        /// At most one action runs per frame because each branch returns.
        /// </summary>
        protected override void Update() {

            base.Update();
            if (!isVisible) {
                return;
            }

            if (MenuController.Instance.IsStackedDialogueVisible()) {
                return;
            }

            if (InputManager.GetButtonDown("JoystickY")) {
                OnCreateButtonClick();
                return;
            }

            // A positive VerticalRight axis raises the scrollbar value by 0.05 each frame and a
            // negative one lowers it, so crossing the 0 to 1 range takes about 20 frames.
            if (InputManager.GetAxis("VerticalRight") > 0) {
                OnScrollBotBtnClick();
                return;
            }

            if (InputManager.GetAxis("VerticalRight") < 0) {
                OnScrollTopBtnClick();
                return;
            }

        }

        private void OnScrollTopBtnClick() {
            scrollbar.value -= 0.05f;
        }
        
        private void OnScrollBotBtnClick() {
            scrollbar.value += 0.05f;
        }

        void OnClassicDifficultyClicked() {
            MenuController.Instance.Hint("hint_difficulty_selection", 0.6f);
        }

        /// <summary>
        /// Clicks are dropped unless the animator is idle in CharCreateIdleShown, so a slide in
        /// progress can't be retriggered. The direction string is used directly as the trigger
        /// name.
        /// </summary>
        public void OnProfessionSelectorClick(string direction) {
            if (!GetCurrentAnimationState().Equals("CharCreateIdleShown"))
                return;
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            animator.SetTrigger(direction);
        }

        public void OnGenderSelectorClick() {
            if (!GetCurrentAnimationState().Equals("CharCreateIdleShown"))
                return;
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            animator.SetTrigger("fadeout");
        }

        public bool HasAnimationEnded() {
            return GetCurrentAnimationState().Equals("CharCreateIdleShown");
        }

        public void OnPropSelectorClick() {
            isSelectorClicked = true;
        }

        /// <summary>
        /// Init runs on every show, so the screen matches whatever profession the selector holds at
        /// that moment.
        /// </summary>
        public override void Show() {
            base.Show();
            Init(GetCharacterByProffession(profession.TextValue));

            // Only activate input fields if the joystick is not active (prevent virtual keyboard problems)
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) {
                nameInput.Select();
                nameInput.ActivateInputField();
            }

            SetDefaultSelectUI(profession.GetLeftArrow().gameObject);
            StartCoroutine(SelectUIDelayed(1.5f));

        }

        /// <summary>
        /// After a prop click, only the prop visuals change; otherwise the screen is rebuilt from
        /// the profession selector's current text.
        /// </summary>
        public void OnSlideAnimationComplete() {
            if (isSelectorClicked) {
                UpdateCharacterVisuals();
                return;
            }
            Init(GetCharacterByProffession(profession.TextValue));
        }
        
        /// <summary>
        /// Does a linear search on the profession text. When nothing matches, characters[0] is
        /// returned, so characters must not be empty.
        /// </summary>
        public Character GetCharacterByProffession(string profession) {
            Character character = characters[0];
            for (int i = 0; i < characters.Length; i++) {
                if (profession.Equals(characters[i].profession)) {
                    character = characters[i];
                    break;
                }
            }

            return character;
        }

        /// <summary>
        /// Returns 0 when the character is not found, the same result as for the first entry.
        /// </summary>
        public int GetIndexOfCharacter(Character character) {
            int index = 0;
            for (int i = 0; i < characters.Length; i++) {
                if (character.Equals(characters[i])) {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Wraps one step past either end: with 5 characters, index 5 gives characters[0] and -1
        /// gives characters[4]. Any larger index also gives the first and any more negative index
        /// gives the last; this is not a modulo.
        /// </summary>
        public Character GetCharacterByIndex(int index) {
            Character character = characters[0];
            if (index < characters.Length && index >= 0) {
                character = characters[index];
            } else if (index >= characters.Length) {
                character = characters[0];
            } else if (index < 0) {
                character = characters[characters.Length - 1];
            }

            return character;
        }

        void UpdateCharacterVisuals() {
            CharacterFigure figure = CharacterController.Instance.GetCurrentlCharacterFigure();
            figure.SetHeadActive(prop1.value);
            figure.SetItemActive(prop2.value);
            figure.SetClothingActive(prop3.value);
            figure.SetPropActive(prop4.value);
            isSelectorClicked = false;
        }

        /// <summary>
        /// Builds the portrait list as next, current, previous in characters order, for the
        /// selected gender. At index 0 of 4 entries that is 1, 0, 3, thanks to the wrapping in
        /// GetCharacterByIndex.
        /// </summary>
        public void UpdateCharacterPortraits(Character character) {
            int index = GetIndexOfCharacter(character);

            List<CharacterFigure> figures = new List<CharacterFigure>();
            figures.Add(GetCharacterByIndex(index + 1).characterFigure[gender.value]);
            figures.Add(character.characterFigure[gender.value]);
            figures.Add(GetCharacterByIndex(index - 1).characterFigure[gender.value]);
            CharacterController.UpdateCharacterCreationView(figures);
        }

        public void UpdateCharacterSelectors(Character character) {
            int index = GetIndexOfCharacter(character);

            // Each call creates a new copy of the chosen figure and places it at y = 300; only its
            // visual lists are read here.
            CharacterFigure currentFigure = Instantiate(character.characterFigure[gender.value]);
            currentFigure.transform.position = new Vector3(0f, 300f, 0f);
            
            prop1.SetSelectorOptions(GetSelectorOptions(currentFigure.head));
            prop2.SetSelectorOptions(GetSelectorOptions(currentFigure.item));
            prop3.SetSelectorOptions(GetSelectorOptions(currentFigure.clothing));
            prop4.SetSelectorOptions(GetSelectorOptions(currentFigure.prop));
        }

        /// <summary>
        /// Turns a visual's objects into selector labels, with a leading None when hasNone is set.
        /// For label Hat with three objects this gives None, Hat 1, Hat 2, Hat 3; without hasNone
        /// it gives Hat 1, Hat 2, Hat 3. The selected index therefore counts None as 0.
        /// </summary>
        string[] GetSelectorOptions(CharacterVisual visual) {
            int optionCount = visual.visualObject.Length;
            int optionCorrection = 0;
            if (visual.hasNone == true) {
                optionCount += 1;
                optionCorrection = 1;
            }
            string[] options = new string[optionCount];

            for (int i = 0; i < optionCount; i++) {
                if (visual.hasNone == true && i == 0) {
                    options[i] = "None";
                } else {
                    options[i] = visual.label + (" ") + ((i + 1) - optionCorrection).ToString();
                }
            }
            return options;
        }

        public void Init(Character character) {
            charismaValue.text = character.charisma.ToString();
            combatValue.text = character.combat.ToString();
            magicValue.text = character.magic.ToString();
            sanctityValue.text = character.sanctity.ToString();
            scoutingValue.text = character.scouting.ToString();
            thieveryValue.text = character.thievery.ToString();
            backgroundText.text = "\t" + character.background;
            // Both values derive from combat: with combat 3, attack shows 5 - 15 and defence shows
            // 4.
            attackPowerValue.text = (character.combat + 2).ToString() + " - " + (character.combat + 12).ToString();
            defenceValue.text = (character.combat + 1).ToString();
            staminaValue.text = character.stamina.ToString();

            UpdateCharacterPortraits(character);
            UpdateCharacterSelectors(character);

            // The default name for the selected gender fills both the placeholder and
            // characterName.
            nameInput.placeholder.GetComponent<Text>().text = character.names[gender.value];
            characterName = character.names[gender.value];

            // startingSkillsDesc and character.startingSkills need at least as many entries as
            // startingSkills.
            for (int i = 0; i < startingSkills.Length; i++) {
                startingSkillsDesc[i].text = character.startingSkills[i].name;
                startingSkills[i].SetSkill(character.startingSkills[i]);
            }

            this.character = character;
        }

        /// <summary>
        /// Turns off every toggle except the pressed one, so at most one difficulty stays active;
        /// the pressed toggle's own state is left alone here.
        /// </summary>
        public void OnDifficultyPointerDown(int index) {
            for (int i = 0; i < difficultyToggles.Length; i++) {
                if (i != index)
                    difficultyToggles[i].SetActive(false);
            }
        }

        public void OnCreateButtonClick() {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            // If user hasn't selected any of the four currently possible DifficultySelectorView toggles, show a big fat ModalController window.
            if (!difficultyToggles[0].IsActive() && !difficultyToggles[1].IsActive() && !difficultyToggles[2].IsActive() && !difficultyToggles[3].IsActive()) {
                // None of the four toggles is active, so a modal asks the player to pick a
                // difficulty and nothing is saved.
                ModalController.Instance.Choice("Veuillez sélectionner le niveau de difficulté approprié pour démarrer votre partie.", null);
                return;
            }

            // If user selects the last difficulty option, a warning window will show.
            if (difficultyToggles[3].IsActive() && MonoSingleton<GameSaveManager>.Instance.Storage.FindIronmanGameSave() != null) {
                ModalController.Instance.Choice("Attention : démarrer un nouveau mode Ironman avec ce profil écrasera votre partie précédente dans ce mode. Voulez-vous continuer ?", 
                    
                    // If the user clicks OK, run SaveCharacterAndLoadStory. If not, just keep the current Character Creation Screen 
                    () => { 
                        StartCoroutine(SaveCharacterAndLoadStory() );
                        return;
                    },
                    null);

                // If the user clicks Cancel, run nothing
                return;
            }

            // If the last difficulty option is not selected, or the user has no ironman game save available, run the select coroutine.
            StartCoroutine(SaveCharacterAndLoadStory());
        }

        /// <summary>
        /// Must run after Init has set character.
        /// </summary>
        IEnumerator SaveCharacterAndLoadStory() {
            /*
             * Use a default name if the character name is empty
             */
            if (!nameInput.text.Equals(string.Empty)) {
                characterName = nameInput.text;
            }

            /*
             * Save character
             */
            MenuController.Instance.FadeOutScene();
            
            // All gamebook changes wait 1.5 seconds after the scene fade starts.
            yield return new WaitForSeconds(1.5f);
            
            /*
             * Set character profession and attributes in the gamebook
             */
            MonoSingleton<GamebookManager>.Instance.ResetGamebook();
            // The reset and the storage clearing come before the new player, props and flags are
            // written below.
            LocalStorage.DeleteAll();
            // The gender selector index is cast straight to the Gender enum, so the selector's
            // option order must match the enum values.
            Gender gender = (Gender)this.gender.value;
            // Skills come from the first two starting-skill views, so startingSkills needs at
            // least two entries. Profession, gender and skills are passed as ink lists.
            MonoSingleton<GamebookManager>.Instance.character.SetPlayer(characterName,
                MonoSingleton<GamebookManager>.Instance.ArrayToInkList(new string[] {character.profession_id}, "profession"),
                MonoSingleton<GamebookManager>.Instance.ArrayToInkList(new string[] {gender.ToString()}, "gender"),
                character.charisma, 
                character.combat, 
                character.magic,
                character.sanctity, 
                character.scouting,
                character.thievery, 
                character.stamina, 
                character.defence, 
                1, 
                character.money, 
                MonoSingleton<GamebookManager>.Instance.ArrayToInkList(new string[] {startingSkills[0].Skill.id, startingSkills[1].Skill.id}, "skills"));

            MonoSingleton<GamebookManager>.Instance.SetCharStatsToInk();
            /*
             * Set props in the gamebook
             */
            MonoSingleton<GamebookManager>.Instance.SetValue("prop1", prop1.value);
            // Each prop is stored as its selector index; CharacterFigure.GetPortrait later reads
            // prop1 back as an index into portraitsList.
            MonoSingleton<GamebookManager>.Instance.SetValue("prop2", prop2.value);
            MonoSingleton<GamebookManager>.Instance.SetValue("prop3", prop3.value);
            MonoSingleton<GamebookManager>.Instance.SetValue("prop4", prop4.value);
            
            MonoSingleton<GamebookManager>.Instance.SetValue("unset_equipped_items", false);
            MonoSingleton<GamebookManager>.Instance.SetValue("unset_backpack_items", false);
            
            // Toggle 3 maps to Ironman, toggle 0 to Explorer and toggle 1 to Adventurer; toggle 2
            // sets none of these flags.
            MonoSingleton<GamebookManager>.Instance.SetIronman(difficultyToggles[3].IsActive());
            MonoSingleton<GamebookManager>.Instance.SetExplorer(difficultyToggles[0].IsActive());
            MonoSingleton<GamebookManager>.Instance.SetAdventurer(difficultyToggles[1].IsActive());
            MonoSingleton<GamebookManager>.Instance.SetLegacyMode(legacyToggle.IsActive());

            // The profession is compared by its text form, and only wayfarer gets the ranged
            // weapon.
            if(MonoSingleton<GamebookManager>.Instance.character.profession.ToString().Equals("wayfarer")) {
                MonoSingleton<GamebookManager>.Instance.SetRangedWeapon();
            }
            
            MonoSingleton<GameSaveManager>.Instance.DeleteResumeSave();
            // The resume save is built after every setter so that its gamebook state includes
            // them. It becomes the current save and is stored before the story scene loads.
            GameSave gameSave = new GameSave {
                isResume = true, 
                inkVersion = MonoSingleton<GamebookManager>.Instance.GetLoadedGameStateInkVersion(),
                label = MonoSingleton<GamebookManager>.Instance.character.name, 
                gamebookState = MonoSingleton<GamebookManager>.Instance.GetCurrentGamebookState()
            };
            
            MonoSingleton<GameSaveManager>.Instance.SetCurrentSavedState(gameSave);
            MonoSingleton<GameSaveManager>.Instance.StoreGameSave(gameSave);
            
            MenuController.Instance.LoadStoryScene(true);
        }
    }
}
