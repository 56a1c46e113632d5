/*
 * A skill whose acquisition requirements always count as met.
 */
using UnityEngine;

namespace LorroRa
{

    public class PassiveSkill : Skill
    {

        public override bool AreRequirementsMet(PlayerCharacter playerCharacter)
        {
            return true;
        }

    }
}
