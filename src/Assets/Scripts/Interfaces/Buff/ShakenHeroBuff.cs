/*
 * Lowers the hero's defence by half for the buff's span, adding a negative modifier sized from the
 * defence at the moment Apply runs.
 */
using LorroRa;
using UnityEngine;

internal class ShakenHeroBuff : Buff
{
    private int _factor;

    public ShakenHeroBuff(Unit unit, int duration)
    {
        Unit = unit;
        Duration = duration;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object character)
    {
        // The size is fixed when Apply runs: for example, defence 8 gives a modifier of -4. Later
        // defence changes do not resize it.
        var factor = (character as PlayerCharacter).CalculateDefence() / 2;
        (character as PlayerCharacter).defence.AddModifier(new StatModifier(-factor, this));
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).defence.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new ShakenHeroBuff(Unit, Duration);
    }
}
