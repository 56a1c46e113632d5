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

        [Header("Combat Settings")]
        public Sprite image;
        public string school; // the profession the skill belongs to: Warrior, Mage, Priest, Rogue, Wayfarer, Troubadour
        public int AP; // action points it costs
        public Target target;
        public TargetType targetType;
        public int minRange;
        public int maxRange; // 0: melee
        public int cooldown; // turns before it can be used again, 0: no cooldown
        public int charges; // uses left, -1: unlimited
        public int duration; // turns its effect lasts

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

        /// <summary>
        /// The frame (and colour) of the skill's school; the reverse of ItemSkill.GetSchoolByRarity.
        /// </summary>
        public FrameType GetTypeBySchool()
        {
            switch (school)
            {
                case "Priest":
                    return FrameType.Artefact;
                case "Mage":
                    return FrameType.Rare;
                case "Warrior":
                    return FrameType.Mythical;
                case "Rogue":
                    return FrameType.Legendary;
                case "Wayfarer":
                    return FrameType.Atypique;
                case "Troubadour":
                    return FrameType.Epic;
                default:
                    return FrameType.Skill;
            }
        }

        /// <summary>
        /// Fills a skill made at run time (a unit's basic attack). aoe > 0 makes it hit several targets;
        /// type is the TargetType (0: enemies). The damage modifier is not kept: the unit's own damage applies.
        /// </summary>
        public void SetSkillData(string title, string desc, Sprite icon, int AP, int damageMod, int cooldown, int range, int aoe, int charges, int type)
        {
            name = title;
            this.desc = desc;
            this.icon = icon;
            image = icon;
            this.AP = AP;
            this.cooldown = cooldown;
            maxRange = range;
            target = aoe > 0 ? Target.Multiple : Target.Single;
            this.charges = charges;
            targetType = (TargetType)type;
        }

    }
}
