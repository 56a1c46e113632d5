/*
 * Slows a combat unit each time Apply runs: it loses one action point and one movement point, its
 * movement speed is set to 2, and it is marked as chilled.
 */
using LorroRa;
using UnityEngine;

public class ChillBuff : Buff
{
    private const int _msReduction = 2;

    private const int _apReudction = 1;

    public ChillBuff(int duration)
    {
        Duration = duration;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
        (unit as Unit).ActionPoints--;
        (unit as Unit).MovementPoints--;
        (unit as Unit).MovementSpeed = 2;

        (unit as Unit).GetComponent<CombatUnit>().MarkAsChilled();
    }

    public void Undo(object unit)
    {
    }

    public Buff Clone()
    {
        return new ChillBuff(Duration);
    }
}
