/*
 * Adds a -2 modifier to the character's combat stat, with this buff as source. Undo removes every
 * modifier from that source, however many Applies added them. Both refresh the HeroUnit on Unit,
 * so Unit must have one.
 */
using LorroRa;
using UnityEngine;

internal class UnderwaterHeroBuff : Buff
{
    private readonly int _factor = 2;

    public UnderwaterHeroBuff(Unit unit, int duration)
    {
        Unit = unit;
        Duration = duration;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // Fighting underwater: a penalty to the attack rolls, through COMBAT.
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
        return new UnderwaterHeroBuff(Unit, Duration);
    }
}
