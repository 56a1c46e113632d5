/*
 * Adds the given amount to a Unit's DefenceFactor on Apply and subtracts it on Undo; Clone copies
 * duration and amount, but Unit stays unset.
 */
using LorroRa;
using UnityEngine;

public class ShieldBuff : Buff
{
    private int _factor;

    public ShieldBuff(int duration, int factor)
    {
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
        (unit as Unit).DefenceFactor += _factor;
    }

    public void Undo(object unit)
    {
        (unit as Unit).DefenceFactor -= _factor;
    }

    public Buff Clone()
    {
        return new ShieldBuff(Duration, _factor);
    }
}
