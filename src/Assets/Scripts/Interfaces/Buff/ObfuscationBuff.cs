/*
 * Holds a duration with no stat change on Apply. When undone on a hero unit, it removes the
 * matching blessing from the gamebook manager. The static VFX identifier is exposed for other code
 * to read.
 */
using LorroRa;
using UnityEngine;

public class ObfuscationBuff : Buff
{
    public static readonly string OBFUSCATION_BUFF_VFX_ID = "YellowShield";

    public ObfuscationBuff(Unit unit, int duration)
    {
        Unit = unit;
        Duration = duration;
        IsOverTime = false;
    }

    public Unit Unit { get; set; }

    public int Duration { get; set; }

    public bool IsOverTime { get; set; }

    public void Apply(object unit)
    {
    }

    public void Undo(object unit)
    {
        if (unit is HeroUnit)
        {
            GamebookManager.Instance.RemoveBlessing("obfuscation_blessing");
        }
    }

    public Buff Clone()
    {
        return new ObfuscationBuff(Unit, Duration);
    }
}
