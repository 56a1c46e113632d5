using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    /// <summary>
    /// SkillView. This is just a simple visual representation 
    /// of a skill button that we're using in the SkillBar.
    /// </summary>
    public class SkillView : MonoBehaviour {
        public Skill Skill {
            get;
            private set;
        }
        private Image itemIcon;
        private Image borderType;

        private void Awake() {
            itemIcon = GetComponent<Image>();
            borderType = GetComponentsInChildren<Image>()[1];
        }

        public void UpdateSkillIcon(Sprite icon, FrameType frame) {
            itemIcon.overrideSprite = icon;
            borderType.overrideSprite = FrameHelper.Instance.frames[(int)frame];
        }

        /// <summary>
        /// Sets the skill given to the Skill slot.
        /// </summary>
        public void SetSkill(Skill skill) {
            Skill = skill;

            // Configure the slot view
            UpdateSkillIcon(skill.image, skill.GetTypeBySchool());
            SetEmpty(false);
        }

        public void RemoveSkill() {
            Skill = null;

            SetEmpty(true);
        }

        /// <summary>
        /// Determines whether this slot is empty.
        /// </summary>
        /// <returns><c>true</c> if this slot is empty; otherwise, <c>false</c>.</returns>
        public bool SlotIsEmpty() {
            return Skill == null;
        }

        public void SetEmpty(bool isEmpty) {
            itemIcon.color = isEmpty ? Color.clear : Color.white;
            borderType.color = isEmpty ? Color.clear : Color.white;
        }
    }
}
