using LorroRa;
using UnityEngine;

public class SpiritualCombatBuff : Buff
{
    public SpiritualCombatBuff(int duration)
    {
        Duration = duration;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    // A marker: in spirit combat the units fight with their spiritual stats (CombatController.IsSpiritCombat).
    public void Apply(object unit)
    {
    }

    public void Undo(object unit)
    {
    }

    public Buff Clone()
    {
        return new SpiritualCombatBuff(Duration);
    }
}
