/*
 * Deals damage over time equal to the stored factor each time Apply runs, marking the target as
 * bleeding first. IncrementFactor lets repeated applications stack the damage.
 */
using LorroRa;
using UnityEngine;

public class BleedBuff : Buff
{
    private int _factor;

    public BleedBuff(Unit unit, int duration, int factor)
    {
        Unit = unit;
        Duration = duration;
        _factor = factor;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }
    public int Factor { get; set; }

    public void IncrementFactor(int value)
    {
        _factor += value;
    }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
        // For a player character, the damage goes to the stored Unit as a HeroUnit rather than to
        // the passed object. Any other target is treated as a Unit with a CombatUnit component.
        if (unit is PlayerCharacter)
        {
            (Unit as HeroUnit).MarkAsBleeding();
            (Unit as HeroUnit).DealSpellDamange(_factor);
        }
        else
        {
            (unit as Unit).GetComponent<CombatUnit>().MarkAsBleeding();
            (unit as Unit).GetComponent<CombatUnit>().DealSpellDamange(_factor);
        }
    }

    /// <summary>
    /// Each tick's damage is permanent, so there is nothing to reverse.
    /// </summary>
    public void Undo(object unit)
    {
    }

    public Buff Clone()
    {
        return new BleedBuff(Unit, Duration, _factor);
    }
}
