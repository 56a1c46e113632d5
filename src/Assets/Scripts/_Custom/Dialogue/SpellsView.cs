/*
 * Shows the spell screen: one list of learned skills for the selected school tab, and one list of
 * memorized skills split into an active section and a passive section. Show, tab clicks and
 * GamebookManager's skill-update event all rebuild the lists from the character data. Entry
 * buttons pass memorize and remove requests to StoryController. Selection handlers on the child
 * selectables are removed before each rebuild and added again after a delay, so they follow the
 * rebuilt entries. With a joystick, the right stick scrolls the memorized list and focus goes back
 * to the current tab.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
    public class SpellsView : DialogueView
    {
        public Text spellCategoryTitle;
        public Transform containerMemorized;
        public Transform containerAvailable;
        public SpellEntryView spellEntry;
        public GameObject expertiseLabel;
        public GameObject expertiseBorder;
        public GameObject spellsEmpty;
        public GameObject memorizedSpellsEmpty;
        public SkillList skillDB;
        public SpellTabView[] tabs;
        public CanvasGroup canvasGroup;

        public Scrollbar leftScrollbar;
        public Scrollbar rightScrollbar;
        private StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Tab id that is shown now; Show overwrites it from the character's profession, and
        /// PrintAvailable compares against it to decide whether to fade.
        /// </summary>
        private string currentActiveTabID = "Mage";

        GamebookManager gm;
        List<SpellEntryView> availableSpells;
        List<SpellEntryView> memorizedSpells;
        /// <summary>
        /// Drives canvasGroup.alpha for the fade when switching tabs; it only advances while Update
        /// calls Loop.
        /// </summary>
        FloatTween alphaTween = new FloatTween();
        protected override void Awake()
        {
            base.Awake();
            gm = MonoSingleton<GamebookManager>.Instance;
            alphaTween.OnChange += OnChangeAlphaTween;
        }
        /// <summary>
        /// Loop runs before the visibility check, so a fade that has started keeps going after the
        /// view is hidden.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            alphaTween.Loop();
            if (isVisible == false)
                return;

            if (UIController.IsStackedDialogueVisible() == true)
                return;
            //Right Stick inputs
            if (InputManager.GetAxis("VerticalRight") > 0)
            {
                // The right stick is read every frame, so holding it moves the scrollbar by 0.1
                // per frame in that direction.
                OnScrollBotBtnClick();
            }
            else if (InputManager.GetAxis("VerticalRight") < 0)
            {
                OnScrollTopBtnClick();
            }
        }


        void OnScrollTopBtnClick()
        {
            // Unity clamps Scrollbar.value to 0..1, so repeated steps stop at the ends.
            rightScrollbar.value -= 0.1f;

            HandleJoystickSelection();
        }
        void OnScrollBotBtnClick()
        {
            rightScrollbar.value += 0.1f;

            HandleJoystickSelection();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
           
            gm.OnPlayerSkillsUpdated += OnPlayerSkillsUpdated;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            gm.OnPlayerSkillsUpdated -= OnPlayerSkillsUpdated;
        }
        
        public override void Show()
        {
            base.Show();
            // The profession enum name is passed through FirstLetterToUpper so that it can match a
            // tab id in tabs.
            currentActiveTabID = gm.character.profession.ToString().FirstLetterToUpper();
            RefreshView(currentActiveTabID);
        }
        public void OnPlayerSkillsUpdated()
        {
            RefreshView(currentActiveTabID);
        }
        /// <summary>
        /// Runs the same rebuild for Show and for skill updates; professionID is expected to equal
        /// currentActiveTabID here, so PrintAvailable skips the fade.
        /// </summary>
        public void RefreshView(string professionID)
        {
            // Handlers come off before the entries are rebuilt; otherwise selectables that survive
            // the rebuild, such as the tabs, would get each handler a second time on every
            // refresh.
            OnSelectSpellEntryUnbsubscribe();

            StartCoroutine(PrintAvailable(professionID));
            PrintMemorized();

            // Runs as a coroutine because the available list may only be built after
            // PrintAvailable's 0.02 s wait.
            StartCoroutine(OnSelectSpellEntrySubscribe());
            
            SetTabActive(professionID);
            HandleJoystickSelection();
        }

        /// <summary>
        /// Does nothing unless the view is visible and a joystick is active; it then sets the
        /// current tab as the default selection and selects it after 0.2 s.
        /// </summary>
        public void HandleJoystickSelection()
        {
            if (isVisible == false) return;

            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive() == false)
                return;

            SetDefaultSelectUI(GetClickedTabByID(currentActiveTabID).gameObject);
            StartCoroutine(SelectUIDelayed(0.2f));
        }

        /// <summary>
        /// Moves the memorized-list scrollbar so the selected entry comes into view; selections
        /// outside memorizedSpells are ignored.
        /// </summary>
        void OnSelectScrollRightArea(GameObject gameObject)
        {
            if (memorizedSpells.Contains(gameObject.GetComponentInParent<SpellEntryView>()) == false)
                return;

            int size = memorizedSpells.Count;
            int index = GetSelectedItemIndex(gameObject);

            if (size == 0) return;

            // memorizedSpells holds the active skills followed by the passive ones, so the index
            // counts across both sections. Example: index 1 of 4 gives 0.5 and a value of 0.5,
            // while the last entry (index 3) gives 1.0 and a value of 0.
            float position = (index + 1f) / size;
            rightScrollbar.value = 1.0f - position;
        }
        /// <summary>
        /// Returns the entry's position in memorizedSpells, or 0 if no match is found; the caller
        /// has already checked Contains.
        /// </summary>
        int GetSelectedItemIndex(GameObject gameObject)
        {
            int index = 0;
            for (int i = 0; i < memorizedSpells.Count; i++)
            {
                if (memorizedSpells[i].Equals(gameObject.GetComponentInParent<SpellEntryView>()))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Starting the coroutine runs it at once up to the first yield. When OnSkillTabButtonClick
        /// calls it, currentActiveTabID still holds the old tab at this point, so a tab switch
        /// fades out for 0.02 s and then fades in over 0.1 s while the list is rebuilt.
        /// </summary>
        public IEnumerator PrintAvailable(string professionID)
        {
            if (professionID.Equals(currentActiveTabID) == false)
            {
                FadeOut(0.02f);
                yield return new WaitForSeconds(0.02f);
                FadeIn(0.1f);
            }
            ConstructTitleText(professionID);

            availableSpells = new List<SpellEntryView>();
            containerAvailable.RemoveChildren();
            // Filters the character's learned skills to those of the given school; the returned
            // list feeds PrintSkills for the left container.
            var sortedSkillList = skillDB.FindSkillListByIDAndSchoolID(GamebookManager.InkListToArray(gm.character.learnedSkills), professionID);
            PrintSkills(sortedSkillList, spellsEmpty, containerAvailable, false);
        }
        public void PrintMemorized()
        {
            // The list is recreated before any entries are added, so a stale entry is never
            // matched by OnSelectScrollRightArea.
            memorizedSpells = new List<SpellEntryView>();
            containerMemorized.RemoveChildren();

            // Each section prints its label, then its entries or the empty placeholder, then a
            // border. The 4 and 3 are only display limits. Example: two active skills produce
            // "Active Emplacements utilisés : 2/4".
            PrintSkillCategoryLabel(ConstructUsedSkillSlotsPerCategoryText("Active", gm.GetActiveSkills().Count, 4));
            PrintSkills(gm.GetActiveSkills(), memorizedSpellsEmpty, containerMemorized, true);

            PrintSkillCategoryLabel(ConstructUsedSkillSlotsPerCategoryText("Passive", gm.GetPassiveSkills().Count, 3));
            PrintSkills(gm.GetPassiveSkills(), memorizedSpellsEmpty, containerMemorized, true);
        }

        /// <summary>
        /// Waits 0.15 s so the rebuilt entries exist before GetComponentsInChildren scans for them.
        /// </summary>
        IEnumerator OnSelectSpellEntrySubscribe()
        {
            yield return new WaitForSeconds(0.15f);

            foreach (var child in this.GetComponentsInChildren<UISelectable>())
            {
                if (child.GetComponentInParent<SpellEntryView>() != null)
                {
                    child.OnSelected += OnSelectScrollRightArea;
                }
                // Every selectable except the tab objects gets the base OnSelect and OnDeselect
                // handlers; the unsubscribe method below must stay the exact mirror of this one.
                if (child.GetComponent<SpellTabView>() == null)
                {
                    child.OnSelected += OnSelect;
                    child.OnDeselected += OnDeselect;

                }
            }
        }
        void OnSelectSpellEntryUnbsubscribe()
        {
            foreach (var child in this.GetComponentsInChildren<UISelectable>())
            {
                if (child.GetComponentInParent<SpellEntryView>() != null)
                {
                    child.OnSelected -= OnSelectScrollRightArea;
                }
                if (child.GetComponent<SpellTabView>() == null)
                {
                    child.OnSelected -= OnSelect;
                    child.OnDeselected -= OnDeselect;
                }
            }
        }

        /// <summary>
        /// Called with the tab's id; the GetClickedTabByID lookup has to find a tab with that id.
        /// </summary>
        public void OnSkillTabButtonClick(string professionID)
        {
            var clickedTab = GetClickedTabByID(professionID);

            // A Toggle also reports when it turns off, so only the tab that is turning on goes
            // further; tabs without a Toggle always go further.
            if (clickedTab.GetToggle() != null)
            {
                if (clickedTab.GetToggle().isOn == false)
                    return;
            }


            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            SetTabActive(professionID);
            StartCoroutine(PrintAvailable(professionID));
            // Assigned after PrintAvailable has started, so that the coroutine still sees the
            // previous tab and fades.
            currentActiveTabID = professionID;

            SetFallbackSelectUI(clickedTab.GetToggle().gameObject);
            StartCoroutine(SelectUIDelayed(0.1f));
        }

        public SpellTabView GetClickedTabByID(string professionID)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].id.Equals(professionID))
                {
                    return tabs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The chosen tab is turned on and made non-interactable so it cannot be clicked again; the
        /// others are turned off and made clickable. The loop stops at the first tab without a
        /// Toggle, so tabs after it are left as they are.
        /// </summary>
        void SetTabActive(string professionID)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].GetToggle() == null)
                    return;

                if (tabs[i].id.Equals(professionID))
                {
                    tabs[i].GetToggle().isOn = true;
                    tabs[i].GetToggle().interactable = false;
                }
                else
                {
                    tabs[i].GetToggle().isOn = false;
                    tabs[i].GetToggle().interactable = true;
                }
            }
        }
        void ConstructTitleText(string professionID)
        {
            sb.Clear();
            sb.Append(professionID.FirstLetterToUpper());
            sb.Append(" ");
            sb.Append("Sorts et Compétences");
            spellCategoryTitle.text = sb.ToString();
        }

        /// <summary>
        /// Shares the sb field with ConstructTitleText, so the string has to be taken with ToString
        /// before sb is reused.
        /// </summary>
        string ConstructUsedSkillSlotsPerCategoryText(string category, int skillCount, int limit)
        {
            sb.Clear();
            sb.Append(category);
            sb.Append(" ");
            sb.Append("Emplacements utilisés :");
            sb.Append(" ");
            sb.Append(skillCount);
            sb.Append("/");
            sb.Append(limit);
            return sb.ToString();
        }

        void PrintSkillCategoryLabel(string labelName)
        {
            var label = Instantiate(expertiseLabel, containerMemorized);
            label.GetComponent<Text>().text = labelName;
        }
        /// <summary>
        /// Creates one entry per skill, wires its memorize and remove events, and records it in the
        /// memorized or available list according to isMemorized.
        /// </summary>
        void PrintSkills(List<Skill> skills, GameObject emptySkill, Transform container, bool isMemorized)
        {
            int i = 0;
            foreach (var skill in skills)
            {

                var entry = Instantiate(spellEntry, container);

                entry.Init(skill, isMemorized);

                entry.SkillMemorized += OnMemorizeSkillButtonClicked;
                entry.SkillRemoved += OnRemoveSkillButtonClicked;


                if (isMemorized)
                {
                    memorizedSpells.Add(entry);
                }
                else
                {
                    availableSpells.Add(entry);
                }
                i++;
            }

            // i counts the entries created; a placeholder is shown only when the skill list was
            // empty.
            if (i == 0)
            {
                Instantiate(emptySkill, container);
            }


            // The border is added after every section, even an empty one.
            Instantiate(expertiseBorder, container);
        }

        void OnRemoveSkillButtonClicked(Skill skill)
        {
            StoryController.Instance.RemoveSkill(skill);
        }
        void OnMemorizeSkillButtonClicked(Skill skill)
        {
            StoryController.Instance.OnSkillMemorized(skill);
        }

        void OnChangeAlphaTween(float currentValue)
        {
            canvasGroup.alpha = currentValue;
        }

        /// <summary>
        /// Both fades start from the current alpha, so a fade that begins partway through another
        /// one continues without a jump.
        /// </summary>
        void FadeIn(float time = 0.2f)
        {
            alphaTween.Tween(canvasGroup.alpha, 1, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
        void FadeOut(float time = 0.2f)
        {
            alphaTween.Tween(canvasGroup.alpha, 0, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
    }
}
