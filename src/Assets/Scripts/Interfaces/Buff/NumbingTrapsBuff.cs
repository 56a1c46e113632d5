/*
 * Lowers an enemy unit's minimum and maximum damage by 2, never below 1, and restores the exact
 * values it saw before when undone. Both methods ignore targets that are not an EnemyUnit.
 */
using LorroRa;
using UnityEngine;

public class NumbingTrapsBuff : Buff
{
    private int _factor = 2;

    private int _minDamage = 1;
    private int _maxDamage = 1;

    public NumbingTrapsBuff(int duration)
    {
        Duration = duration;
        IsOverTime = false;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
        if (!(unit is EnemyUnit))
        {
            return;
        }

        var enemyUnit = unit as EnemyUnit;
        // The original values are saved on this instance, so Undo must run on the same instance
        // that applied them. For example, damage 2–5 becomes 1–3, and Undo puts back 2–5.
        _minDamage = enemyUnit.MinDamage;
        _maxDamage = enemyUnit.MaxDamage;

        enemyUnit.MinDamage -= _factor;
        enemyUnit.MaxDamage -= _factor;

        if (enemyUnit.MinDamage <= 0)
        {
            enemyUnit.MinDamage = 1;
        }

        if (enemyUnit.MaxDamage <= 0)
        {
            enemyUnit.MaxDamage = 1;
        }
    }

    public void Undo(object unit)
    {
        if (!(unit is EnemyUnit))
        {
            return;
        }

        (unit as EnemyUnit).MinDamage = _minDamage;
        (unit as EnemyUnit).MaxDamage = _maxDamage;
    }

    public Buff Clone()
    {
        return new NumbingTrapsBuff(Duration);
    }
}
