/*
 * Adds one factor to the hero's combat, minimum damage and maximum damage at once, using modifiers
 * tagged with this buff, then refreshes the hero unit's stats. A negative factor therefore lowers
 * all three together.
 */
using LorroRa;
using UnityEngine;

internal class HeatPenaltyHeroBuff : Buff
{
    private int _factor;

    public HeatPenaltyHeroBuff(Unit unit, int duration, int factor)
    {
        Unit = unit;
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object character)
    {
        (character as PlayerCharacter).combat.AddModifier(new StatModifier(_factor, this));
        (character as PlayerCharacter).minDamage.AddModifier(new StatModifier(_factor, this));
        (character as PlayerCharacter).maxDamage.AddModifier(new StatModifier(_factor, this));

        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    /// <summary>
    /// Undo removes this source's modifiers from all three stats, so the three additions made by
    /// Apply disappear together.
    /// </summary>
    public void Undo(object character)
    {
        (character as PlayerCharacter).combat.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).minDamage.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).maxDamage.RemoveAllModifiersFromSource(this);

        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new HeatPenaltyHeroBuff(Unit, Duration, _factor);
    }
}
