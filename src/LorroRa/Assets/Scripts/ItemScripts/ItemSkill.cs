/*
 * Skill item asset that can be flagged active and turns its rarity frame into a school name;
 * Skill.GetTypeBySchool maps the other way.
 */
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A class for skill items
    /// </summary>
    [CreateAssetMenu(fileName = "New Skill Item", menuName = "LorroRa/Item/Skill Item")]
    public class ItemSkill : Item
    {

        public bool isActive;

        public string GetSchoolByRarity()
        {
            // Returned for any rarity not listed below, e.g. FrameType.Skill gives "Unknown",
            // while FrameType.Rare gives "Mage".
            string school = "Unknown";
            switch (rarity)
            {
                case FrameType.Artefact:
                    school = "Priest";
                    break;
                case FrameType.Rare:
                    school = "Mage";
                    break;
                case FrameType.Mythical:
                    school = "Warrior";
                    break;
                case FrameType.Legendary:
                    school = "Rogue";
                    break;
                case FrameType.Atypique:
                    school = "Wayfarer";
                    break;
                case FrameType.Epic:
                    school = "Troubadour";
                    break;
            }
            return school;
        }
    }
}
