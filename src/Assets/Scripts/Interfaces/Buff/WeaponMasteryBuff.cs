/*
 * Gives one of three bonuses, chosen by the weapon's type string: +30 critHitChance for a dagger,
 * +2 combat for a sword, and otherwise +1 to both minDamage and maxDamage. Each modifier has this
 * buff as its source. Undo clears that source from all four stats, so it undoes whichever branch
 * Apply took, then refreshes the HeroUnit on Unit.
 */
using LorroRa;
using UnityEngine;

internal class WeaponMasteryBuff : Buff
{
    private readonly int _critFactor = 30;
    private readonly int _dmgFactor = 1;

    private readonly int _offenceFactor = 2;

    public WeaponMasteryBuff(Unit unit, int duration, LorroRa.Weapon weapon)
    {
        Unit = unit;
        Duration = duration;
        Weapon = weapon;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    private Weapon Weapon { get; set; }

    // The melee counterpart of ArcheryBuff: the bonus depends on the kind of weapon mastered.
    public void Apply(object character)
    {
        // The match is case-sensitive, and "dagger" is checked first, so a type string containing
        // both words counts as a dagger.
        if (Weapon.GetWeaponType().Contains("dagger"))
        {
            (character as PlayerCharacter).critHitChance.AddModifier(new StatModifier(_critFactor, this));
        }
        else if (Weapon.GetWeaponType().Contains("sword"))
        {
            (character as PlayerCharacter).combat.AddModifier(new StatModifier(_offenceFactor, this));
        }
        else
        {
            (character as PlayerCharacter).minDamage.AddModifier(new StatModifier(_dmgFactor, this));
            (character as PlayerCharacter).maxDamage.AddModifier(new StatModifier(_dmgFactor, this));
        }

        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as PlayerCharacter).minDamage.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).maxDamage.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).critHitChance.RemoveAllModifiersFromSource(this);
        (character as PlayerCharacter).combat.RemoveAllModifiersFromSource(this);
        Unit.GetComponent<HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new WeaponMasteryBuff(Unit, Duration, Weapon);
    }
}
