/*
 * Shows one skill as an entry in a spell list and passes add and remove clicks outward. Init
 * stores the skill, fills the child SkillView and calls RefreshView. RefreshView sets the title,
 * the action-point text, the requirement warnings and which button shows, based on whether the
 * entry sits in the memorized list. Clicks raise SkillMemorized or SkillRemoved for subscribers,
 * unless a CombatController instance exists; then a modal warning shows instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class SpellEntryView : MonoBehaviour {

        private SkillView skillView;
        private Skill skill;

        public Text skillTitle;
        public Text actionPoints;
        public Text requirementsNotMet;
        public Button removeButton;
        public Button addButton;
        public Image spellIcon;

        public System.Action<Skill> SkillRemoved;
        public System.Action<Skill> SkillMemorized;

        private GamebookManager gm;
        private SkillErrorView errorHighlight;

        private void Awake() {
            skillView = GetComponentInChildren<SkillView>();
            errorHighlight = GetComponentInChildren<SkillErrorView>();
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        /// <summary>
        /// Needs Awake to have run first, since it uses skillView and, through RefreshView,
        /// errorHighlight and gm.
        /// </summary>
        public void Init(Skill skill, bool isMemorized) {
            this.skill = skill;
            skillView.SetSkill(skill);
            RefreshView(isMemorized);
        }

        public void RefreshView(bool isMemorized) {
            skillTitle.text = skill.name;
            if (skill is PassiveSkill) {
                actionPoints.text = "Passive";
            }
            else {
                actionPoints.text = "Points d'Action : " + skill.AP;
            }

            // Both warnings are hidden first so that a repeated refresh clears earlier state. An
            // unmet requirement then lights the highlight on memorized entries and the text on
            // available ones.
            errorHighlight.gameObject.SetActive(false);
            requirementsNotMet.gameObject.SetActive(false);
            if (!skill.AreRequirementsMet(gm.character)) {
                if (isMemorized) {
                    errorHighlight.gameObject.SetActive(true);
                }
                else {
                    requirementsNotMet.gameObject.SetActive(true);
                }
            }

            // These are the enabled defaults. They are greyed out only when the character already
            // has this skill and the entry is in the available list.
            spellIcon.color = Color.white;
            addButton.interactable = true;
            addButton.GetComponent<InfoTextView>().title = "Mémorisé";
            if (gm.character.HasSkill(skill.id) && !isMemorized) {
                // Disable memorization of a skill we already know
                spellIcon.color = Color.grey;
                addButton.interactable = false;
                addButton.GetComponent<InfoTextView>().title = "Déjà mémorisé";
            }

            addButton.gameObject.SetActive(true);
            removeButton.gameObject.SetActive(false);
            if (isMemorized) {
                addButton.gameObject.SetActive(false);
                removeButton.gameObject.SetActive(true);
            }
        }

        public void OnRemoveButtonClick() {
            if (CombatController.Instance != null) {
                ModalController.Instance.Choice("Warning! You cannot modify your skills during combat!");
                return;
            }

            // When nothing has subscribed, the null-conditional skips the call and the click does
            // nothing.
            SkillRemoved?.Invoke(skill);
        }

        public void OnMemorizeButtonClick() {
            if (CombatController.Instance != null) {
                ModalController.Instance.Choice("Warning! You cannot modify your skills during combat!");
                return;
            }

            SkillMemorized?.Invoke(skill);
        }
    }
}
