using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A script for each skill containing its properties. a skills can required a minimum number of skills before it can
    /// be taken.
    /// </summary>
    public class Skill : Item
    {

        [SerializeField] private List<Item> skillRequirements;

        public List<Item> GetSkillRequirements()
        {
            return skillRequirements;
        }

        /// <summary>
        /// Checks if the standings and ability points are met by the player. Only relevant for skills that require acquisition.
        /// </summary>
        /// <param name="playerCharacter"></param>
        /// <returns></returns>
        public virtual bool AreRequirementsMet(PlayerCharacter playerCharacter)
        {

            foreach (var skill in skillRequirements)
            {
                if (!playerCharacter.HasSkillById(skill.id))
                {
                    return false;
                }
            }

            return true;
        }

    }
}
