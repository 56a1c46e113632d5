/*
 * Adds the signed factor as a modifier to the character's combat stat, with this buff as source,
 * and Undo removes every modifier from that source. Both then refresh the HeroUnit on Unit, so
 * Unit must carry one. Clone keeps Unit, duration and factor.
 */
using LorroRa;
using UnityEngine;

internal class DizzinessHeroBuff : Buff
{
    private int _factor;

    public DizzinessHeroBuff(Unit unit, int duration, int factor)
    {
        Unit = unit;
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // The factor comes signed (a penalty is negative); the dice penalty of dizziness is in CombatUnit.RollAttackDice.
    public void Apply(object character)
    {
        (character as PlayerCharacter).combat.AddModifier(new StatModifier(_factor, this));
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).combat.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new DizzinessHeroBuff(Unit, Duration, _factor);
    }
}
