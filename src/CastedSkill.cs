/*
 * Runtime wrapper around a Skill asset that tracks current and maximum charges and cooldown apart
 * from the asset.
 */
namespace LorroRa
{
    public class CastedSkill
    {
        public Skill Skill { get; set; }
        public int Charges { get; set; }
        public int MaxCharges { get; set; }
        public int Cooldown { get; set; }
        public int MaxCooldown { get; private set; }

        /// <summary>
        /// Starts with current and maximum values equal to the skill's configured ones; MaxCooldown
        /// can only be set here, while the other counters stay publicly writable.
        /// </summary>
        public CastedSkill(Skill skill)
        {
            Cooldown = skill.cooldown;
            MaxCooldown = skill.cooldown;
            Skill = skill;
            Charges = skill.charges;
            MaxCharges = skill.charges;
        }
    }
}
