/*
 * Weakens a unit by lowering its attack, defence and damage range by one each, and Undo raises
 * them by the same amounts.
 */
using LorroRa;
using UnityEngine;

public class BindedBuff : Buff
{
    private readonly int _factor = 1;
    private readonly int _duration = 100;

    public BindedBuff()
    {
        Duration = _duration;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    /// <summary>
    /// The unit must be a CombatUnit for the damage lines to work. Apply and Undo must run in pairs
    /// to keep the stats balanced.
    /// </summary>
    public void Apply(object unit)
    {
        (unit as Unit).AttackFactor--;
        (unit as Unit).DefenceFactor--;
        (unit as CombatUnit).MinDamage--;
        (unit as CombatUnit).MaxDamage--;
    }

    public void Undo(object unit)
    {
        (unit as Unit).AttackFactor++;
        (unit as Unit).DefenceFactor++;
        (unit as CombatUnit).MinDamage++;
        (unit as CombatUnit).MaxDamage++;
    }

    public Buff Clone()
    {
        return new BindedBuff();
    }
}
