/*
 * Adds the given factor to the hero's defence as a modifier tagged by this buff, then refreshes
 * the hero unit's stats. Undo removes this source's modifiers from defence, so repeated Applies on
 * one instance are cleared together.
 */
using LorroRa;
using UnityEngine;

internal class ShieldHeroBuff : Buff
{
    private int _factor;

    public ShieldHeroBuff(Unit unit, int duration, int factor)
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
        (character as PlayerCharacter).defence.AddModifier(new StatModifier(_factor, this));
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).defence.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new ShieldHeroBuff(Unit, Duration, _factor);
    }
}
