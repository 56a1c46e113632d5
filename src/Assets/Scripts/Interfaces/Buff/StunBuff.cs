using LorroRa;
using UnityEngine;

public class StunBuff : Buff
{
    public StunBuff(int duration)
    {
        Duration = duration;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // A stunned unit loses its points: at once, and at each of its turns while the stun lasts.
    public void Apply(object unit)
    {
        (unit as Unit).ActionPoints = 0;
        (unit as Unit).MovementPoints = 0;
    }

    public void Undo(object unit)
    {
    }

    public Buff Clone()
    {
        return new StunBuff(Duration);
    }
}
