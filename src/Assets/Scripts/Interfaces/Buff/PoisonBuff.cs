/*
 * Poisons a target: each Apply deals damage equal to the current Duration, so the amount follows
 * whatever the duration is at that tick.
 */
using LorroRa;
using UnityEngine;

public class PoisonBuff : Buff
{
    public PoisonBuff(int duration)
    {
        Duration = duration;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    /// <summary>
    /// PreApply adds one turn and marks the target. For example, a poison of 3 becomes 4, so the
    /// next Apply deals 4 damage if nothing changes Duration in between.
    /// </summary>
    public void PreApply(object unit)
    {
        Duration += 1;
        if (unit is PlayerCharacter) (Unit as HeroUnit).MarkAsPoisoned();
        else (unit as Unit).GetComponent<CombatUnit>().MarkAsPoisoned();
    }

    public void Apply(object unit)
    {
        if (unit is PlayerCharacter)
        {
            (Unit as HeroUnit).MarkAsPoisoned();
            (Unit as HeroUnit).DealSpellDamange(Duration);
        }
        else
        {
            (unit as Unit).GetComponent<CombatUnit>().MarkAsPoisoned();
            (unit as Unit).GetComponent<CombatUnit>().DealSpellDamange(Duration);
        }
    }

    public void Undo(object unit)
    {
    }

    public Buff Clone()
    {
        return new PoisonBuff(Duration);
    }
}
