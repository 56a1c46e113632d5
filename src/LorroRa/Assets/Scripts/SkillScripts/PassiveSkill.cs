using UnityEngine;

namespace LorroRa
{

    public class PassiveSkill : Skill
    {

        [Header("Passive Settings")]
        public DisplayData[] displayData;

        public override bool AreRequirementsMet(PlayerCharacter playerCharacter)
        {
            return true;
        }

    }
}
