using System;

/// <summary>
/// Payload for Unit.UnitAttacked: who attacked whom and for how much.
/// </summary>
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
