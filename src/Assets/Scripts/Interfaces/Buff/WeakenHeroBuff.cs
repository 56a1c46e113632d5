/*
 * Puts the negated factor on the character's combat stat as a modifier with this buff as source,
 * so a factor of 3 lowers combat by 3 per Apply. Undo removes all of them, and both refresh Unit's
 * HeroUnit.
 */
using LorroRa;
using UnityEngine;

internal class WeakenHeroBuff : Buff
{
    private int _factor;

    public WeakenHeroBuff(Unit unit, int duration, int factor)
    {
        Unit = unit;
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // Each application lowers COMBAT by the factor again (stackable weakening); Undo takes them all back.
    public void Apply(object character)
    {
        (character as PlayerCharacter).combat.AddModifier(new StatModifier(-_factor, this));
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).combat.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new WeakenHeroBuff(Unit, Duration, _factor);
    }
}
