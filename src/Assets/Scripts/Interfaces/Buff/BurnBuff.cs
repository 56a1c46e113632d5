/*
 * Burns a target for a stored amount of damage whenever Apply runs, while PreApply only sets the
 * burn marker without dealing damage. The constructor does not set Unit, so Unit must be assigned
 * before a player-character target is processed.
 */
using LorroRa;
using UnityEngine;

public class BurnBuff : Buff
{
    private int _factor;

    public BurnBuff(int duration, int factor)
    {
        Duration = duration;
        _factor = factor;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public void IncrementFactor(int value)
    {
        _factor += value;
    }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
        // For a player character, the damage goes through the stored Unit as a HeroUnit. Any other
        // target must carry a CombatUnit component.
        if (unit is PlayerCharacter)
        {
            (Unit as HeroUnit).MarkAsBurned();
            (Unit as HeroUnit).DealSpellDamange(_factor);
        }
        else
        {
            (unit as Unit).GetComponent<CombatUnit>().MarkAsBurned();
            (unit as Unit).GetComponent<CombatUnit>().DealSpellDamange(_factor);
        }
    }

    public void PreApply(object unit)
    {
        if (unit is PlayerCharacter)
        {
            (Unit as HeroUnit).MarkAsBurned();
        }
        else
        {
            (unit as Unit).GetComponent<CombatUnit>().MarkAsBurned();
        }
    }

    public void Undo(object unit)
    {
    }

    public Buff Clone()
    {
        return new BurnBuff(Duration, _factor);
    }
}
