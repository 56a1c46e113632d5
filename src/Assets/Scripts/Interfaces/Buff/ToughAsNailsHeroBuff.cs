/*
 * Adds the given factor as a modifier to the character's defence stat, with this buff as source.
 * Undo strips every modifier from that source, so repeated Applies are all removed at once. Both
 * refresh the HeroUnit on Unit.
 */
using LorroRa;
using UnityEngine;

internal class ToughAsNailsHeroBuff : Buff
{
    private int _factor;

    public ToughAsNailsHeroBuff(Unit unit, int duration, int factor)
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
        return new ToughAsNailsHeroBuff(Unit, Duration, _factor);
    }
}
