// Stand-in for the hex-grid framework's AttackEventArgs (the game's copy is not available): Unit.UnitAttacked, with the
// damage the defender took.
using System;

public class AttackEventArgs : EventArgs
{
    public Unit Attacker;
    public Unit Defender;
    public int Damage;

    public AttackEventArgs(Unit attacker, Unit defender, int damage)
    {
        Attacker = attacker;
        Defender = defender;
        Damage = damage;
    }
}
