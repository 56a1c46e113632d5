using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A list of skills (active and passive)
    /// </summary>
    [CreateAssetMenu(fileName = "Skill List", menuName = "LorroRa/Skill List")]
    public class SkillList : ScriptableObject
    {
        public List<Skill> skills;

        public Skill FindSkillByID(string id)
        {
            Skill foundSkill = null;
            foreach (Skill skill in skills)
            {
                if (skill.id.Equals(id))
                {
                    // a copy, so that combat (charges...) does not modify the original SO list
                    foundSkill = Instantiate(skill);
                    break;
                }
            }

            return foundSkill;
        }

        /// <summary>
        /// The skills of the given ids that are active (isActive) or passive (!isActive), in the list's order.
        /// </summary>
        public List<Skill> FindSkillListByIDAndType(string[] ids, bool isActive)
        {
            List<Skill> foundSkills = new List<Skill>();
            foreach (Skill skill in skills)
            {
                if (System.Array.IndexOf(ids, skill.id) >= 0 && isActive == !(skill is PassiveSkill))
                {
                    foundSkills.Add(Instantiate(skill));
                }
            }

            return foundSkills;
        }

        /// <summary>
        /// The skills of the given ids that belong to the given school (profession), in the list's order.
        /// </summary>
        public List<Skill> FindSkillListByIDAndSchoolID(string[] ids, string schoolID)
        {
            List<Skill> foundSkills = new List<Skill>();
            foreach (Skill skill in skills)
            {
                if (System.Array.IndexOf(ids, skill.id) >= 0 && string.Equals(skill.school, schoolID, System.StringComparison.OrdinalIgnoreCase))
                {
                    foundSkills.Add(Instantiate(skill));
                }
            }

            return foundSkills;
        }
    }
}
