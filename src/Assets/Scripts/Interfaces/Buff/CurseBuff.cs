/*
 * Changes a unit's combat rating by a signed factor. For a hero, the change goes through a
 * modifier on the global character's combat stat; for other units, it goes straight onto attack
 * and defence.
 */
using LorroRa;
using UnityEngine;

public class CurseBuff : Buff
{
    private int _factor;

    public CurseBuff(int duration, int factor)
    {
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
        // Apply records the target here, so Undo can pick the same branch, since Undo checks the
        // stored Unit.
        Unit = unit as Unit;
        if (unit is HeroUnit)
        {
            var player = GamebookManager.Instance.character;
            var modifier = new StatModifier(_factor, this);
            // The modifier is not added when IsOutOfBounds reports true for it. Undo still removes
            // by source, which then finds nothing from this buff to take off.
            if (!player.combat.IsOutOfBounds(modifier))
            {
                player.combat.AddModifier(modifier);
            }

            Unit.GetComponent<HeroUnit>().UpdateStats();
        }
        else
        {
            (unit as Unit).AttackFactor += _factor;
            (unit as Unit).DefenceFactor += _factor;
        }
    }

    public void Undo(object unit)
    {
        if (Unit is HeroUnit)
        {
            GamebookManager.Instance.character.combat.RemoveAllModifiersFromSource(this);
            Unit.GetComponent<HeroUnit>().UpdateStats();
        }
        else
        {
            (unit as Unit).AttackFactor -= _factor;
            (unit as Unit).DefenceFactor -= _factor;
        }
    }

    public Buff Clone()
    {
        return new CurseBuff(Duration, _factor);
    }
}
