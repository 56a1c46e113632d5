/*
 * Lowers a Unit's AttackFactor by 2 on Apply and adds the 2 back on Undo, so two Applies without
 * an Undo leave it 4 lower. Clone keeps Unit and duration.
 */
using LorroRa;
using UnityEngine;

public class UnderwaterBuff : Buff
{
    private readonly int _factor = 2;

    public UnderwaterBuff(Unit unit, int duration)
    {
        Unit = unit;
        Duration = duration;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // Fighting underwater: a penalty to the attack rolls.
    public void Apply(object unit)
    {
        (unit as Unit).AttackFactor -= _factor;
    }

    public void Undo(object unit)
    {
        (unit as Unit).AttackFactor += _factor;
    }

    public Buff Clone()
    {
        return new UnderwaterBuff(Unit, Duration);
    }
}
