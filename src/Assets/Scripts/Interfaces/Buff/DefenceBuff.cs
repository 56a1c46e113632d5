/*
 * Raises a Unit's DefenceFactor by the given amount on Apply and takes the same amount back on
 * Undo; Clone keeps duration and amount but leaves Unit unset.
 */
using LorroRa;
using UnityEngine;

public class DefenceBuff : Buff
{
    private int _factor;

    public DefenceBuff(int duration, int factor)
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
        return new DefenceBuff(Duration, _factor);
    }
}
