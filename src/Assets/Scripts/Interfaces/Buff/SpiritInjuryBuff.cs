/*
 * Puts a fixed -2 modifier on the character's nahual stat with this buff as source, and Undo
 * removes every modifier from that source. Duration is fixed at 1000. Both refresh the HeroUnit on
 * Unit.
 */
using LorroRa;
using UnityEngine;

internal class SpiritInjuryBuff : Buff
{
    private readonly int _factor = -2;
    private readonly int _duration = 1000;

    public SpiritInjuryBuff(Unit unit)
    {
        Unit = unit;
        Duration = _duration;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // An injured spirit fights worse in spirit combat: a penalty to NAHUAL for the whole fight.
    public void Apply(object character)
    {
        (character as PlayerCharacter).nahual.AddModifier(new StatModifier(_factor, this));
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).nahual.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        // Factor and duration are fixed in the class, so only Unit is passed on.
        return new SpiritInjuryBuff(Unit);
    }
}
