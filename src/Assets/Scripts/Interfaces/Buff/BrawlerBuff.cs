/*
 * Raises the hero's minimum and maximum damage by 2 through stat modifiers tagged with this buff.
 * It refreshes the hero unit's displayed stats after each change.
 */
using LorroRa;
using UnityEngine;

public class BrawlerBuff : Buff
{
    private readonly int _dmgFactor = 2;

    public BrawlerBuff(Unit unit, int duration)
    {
        Unit = unit;
        Duration = duration;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object character)
    {
        (character as PlayerCharacter).minDamage.AddModifier(new StatModifier(_dmgFactor, this));
        (character as PlayerCharacter).maxDamage.AddModifier(new StatModifier(_dmgFactor, this));
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    /// <summary>
    /// Removing by source clears the modifiers this instance added to both stats, so Undo needs no
    /// record of what Apply added.
    /// </summary>
    public void Undo(object character)
    {
        (character as PlayerCharacter).minDamage.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).maxDamage.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new BrawlerBuff(Unit, Duration);
    }
}
