using LorroRa;
using UnityEngine;

internal class StunHeroBuff : Buff
{
    public StunHeroBuff(Unit unit, int duration)
    {
        Unit = unit;
        Duration = duration;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // A stunned hero loses its points: at once, and at each of its turns while the stun lasts.
    public void Apply(object character)
    {
        Unit.ActionPoints = 0;
        Unit.MovementPoints = 0;
    }

    public void Undo(object character)
    {
    }

    public Buff Clone()
    {
        return new StunHeroBuff(Unit, Duration);
    }
}
