/*
 * Cripples a unit by cutting one action point and one movement point, setting movement speed to 2,
 * and lowering attack and defence by 3. Undo adds the same amounts back and restores speed from
 * TotalMovementSpeed.
 */
using LorroRa;
using UnityEngine;

public class CrippledBuff : Buff
{
    private int _msReduction = 2;
    private int _apReduction = 1;
    private int _combatReduction = 3;

    public CrippledBuff(int duration)
    {
        Duration = duration;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    /// <summary>
    /// The amounts are fixed rather than saved, so each Apply must be matched by one Undo for the
    /// stats to return to where they started. For example, attack 10 becomes 7 and then goes back
    /// to 10.
    /// </summary>
    public void Apply(object unit)
    {
        (unit as Unit).ActionPoints -= _apReduction;
        (unit as Unit).MovementPoints -= _apReduction;
        (unit as Unit).MovementSpeed = _msReduction;
        (unit as Unit).AttackFactor -= _combatReduction;
        (unit as Unit).DefenceFactor -= _combatReduction;

        (unit as Unit).GetComponent<CombatUnit>().MarkAsBurned();
    }

    public void Undo(object unit)
    {
        (unit as Unit).ActionPoints += _apReduction;
        (unit as Unit).MovementPoints += _apReduction;
        (unit as Unit).MovementSpeed = (unit as Unit).TotalMovementSpeed;
        (unit as Unit).AttackFactor += _combatReduction;
        (unit as Unit).DefenceFactor += _combatReduction;
    }

    public Buff Clone()
    {
        return new CrippledBuff(Duration);
    }
}
