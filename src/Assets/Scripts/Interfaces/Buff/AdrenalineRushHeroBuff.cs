/*
 * Gives a hero unit a short burst of extra action points, keyed on how many turns remain, and
 * resets the unit's points from the character's stat when undone. Movement points are set equal to
 * action points at every step, so the two stay the same.
 */
using UnityEngine;

public class AdrenalineRushHeroBuff : Buff
{
    private int _factor = 3;
    private int _duration = 2;

    public AdrenalineRushHeroBuff(Unit unit)
    {
        Unit = unit;
        Duration = _duration;
        IsOverTime = true;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object character)
    {
        // With Duration 2 the unit gains 3 action points, so 4 becomes 7. With Duration 1 it loses
        // those 3 again. Any other Duration leaves the points as they are and only refreshes the
        // stats.
        if (Duration == 2)
        {
            Unit.ActionPoints += _factor;
            Unit.MovementPoints = Unit.ActionPoints;
        }
        else if (Duration == 1)
        {
            Unit.ActionPoints -= _factor;
            Unit.MovementPoints = Unit.ActionPoints;
        }

        Unit.GetComponent<LorroRa.HeroUnit>().UpdateStats();
    }

    public void Undo(object character)
    {
        (character as LorroRa.PlayerCharacter).actionPoints.RemoveAllModifiersFromSource(this);
        Unit.ActionPoints = (int) (character as LorroRa.PlayerCharacter).actionPoints.Value;
        Unit.TotalActionPoints = Unit.ActionPoints;
        Unit.MovementPoints = Unit.ActionPoints;
        Unit.TotalMovementPoints = Unit.ActionPoints;
        Unit.GetComponent<LorroRa.HeroUnit>().UpdateStats();
    }

    public Buff Clone()
    {
        return new AdrenalineRushHeroBuff(Unit);
    }
}
