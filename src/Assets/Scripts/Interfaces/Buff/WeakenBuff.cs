using LorroRa;
using UnityEngine;

public class WeakenBuff : Buff
{
    private int _factor;

    public WeakenBuff(int duration, int factor)
    {
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // Weakened: lower COMBAT, which for a unit is both its attack and its defence (as for CurseBuff).
    public void Apply(object unit)
    {
        (unit as Unit).AttackFactor -= _factor;
        (unit as Unit).DefenceFactor -= _factor;
    }

    public void Undo(object unit)
    {
        (unit as Unit).AttackFactor += _factor;
        (unit as Unit).DefenceFactor += _factor;
    }

    public Buff Clone()
    {
        return new WeakenBuff(Duration, _factor);
    }
}
