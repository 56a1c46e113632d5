/*
 * Holds only a duration and leaves the unit unchanged on Apply and Undo. Clone copies the
 * duration.
 */
using LorroRa;
using UnityEngine;

public class ResilientCompanionBuff : Buff
{
    public ResilientCompanionBuff(int duration)
    {
        Duration = duration;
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
        return new ResilientCompanionBuff(Duration);
    }
}
