/*
 * Adds the given factor to the hero's combat stat as a modifier tagged with this buff, then
 * refreshes the hero unit's stats. Undo removes this source's modifiers from combat and refreshes
 * again.
 */
using LorroRa;
using UnityEngine;

public class OffenceBuff : Buff
{
    private int _factor;

    public OffenceBuff(Unit unit, int duration, int factor)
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
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).combat.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new OffenceBuff(Unit, Duration, _factor);
    }
}
