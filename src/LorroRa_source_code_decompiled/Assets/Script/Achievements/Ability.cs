/*
 * Ability stat whose final value adds each modifier's value flat to the base, and which never
 * rejects a modifier as out of bounds.
 */
using System;
using UnityEngine;

namespace LorroRa {
//Child class
[System.Serializable]
public class Ability : Stat
{
    public Ability(int baseValue) : base(baseValue) { }


    public override bool IsOutOfBounds(StatModifier mod) {
        return false;
    }

    protected override float CalculateFinalValue() {
        float result = baseValue;
        for (int i = 0; i < statModifiers.Count; i++) {
            result += statModifiers[i].value;
        }
        // A sum at or below zero becomes 1; for example, base 3 with a -5 modifier gives 1.
        if (result <= 0)
            return 1;

        return (float)Math.Round(result, 4);
    }
  }
}
