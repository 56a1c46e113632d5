/*
 * Raises the hero's minimum and maximum damage by the given factor, using modifiers tagged by this
 * buff, then refreshes the hero unit's stats. Undo strips those modifiers by source and refreshes
 * again.
 */
using LorroRa;
using UnityEngine;

public class DamageBuff : Buff
{
    private int _factor;

    public DamageBuff(Unit unit, int duration, int factor)
    {
        Unit = unit;
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }
    public int Factor { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object character)
    {
        (character as PlayerCharacter).minDamage.AddModifier(new StatModifier(_factor, this));
        (character as PlayerCharacter).maxDamage.AddModifier(new StatModifier(_factor, this));

        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).minDamage.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).maxDamage.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new DamageBuff(Unit, Duration, _factor);
    }
}
