/*
 * Carries a duration and the over-time flag with no stat effect of its own. Apply and Undo leave
 * the unit unchanged.
 */
using LorroRa;
using UnityEngine;

public class DazeBuff : Buff
{
    public DazeBuff(int duration)
    {
        Duration = duration;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
    }

    public void Undo(object unit)
    {
    }

    public Buff Clone()
    {
        return new DazeBuff(Duration);
    }
}
