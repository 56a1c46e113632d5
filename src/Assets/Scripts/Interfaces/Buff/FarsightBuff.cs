/*
 * While a ranged weapon is equipped, extends the hero's range by the given factor and adds 50 to
 * critical hit chance. Both changes are modifiers tagged by this buff.
 */
using LorroRa;
using UnityEngine;

public class FarsightBuff : Buff
{
    private int _factor;
    private readonly int _critFactor = 50;

    public FarsightBuff(Unit unit, int duration, int factor)
    {
        Unit = unit;
        Duration = duration;
        _factor = factor;
    }

    public Unit Unit { get; set; }
    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object character)
    {
        // Without a ranged weapon, Apply adds nothing and skips the stats refresh. Undo still
        // removes by source, which then has nothing to take off.
        if (!InventoryController.Instance.IsRangedWeaponEquipped())
        {
            return;
        }

        (character as PlayerCharacter).range.AddModifier(new StatModifier(_factor, this));
        (character as PlayerCharacter).critHitChance.AddModifier(new StatModifier(_critFactor, this));

        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).range.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).critHitChance.RemoveAllModifiersFromSource(this);

        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new FarsightBuff(Unit, Duration, _factor);
    }
}
