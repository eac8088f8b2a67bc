/*
 * Tracks one character's damage dealt, damage taken, healing, kills, starting loyalty and XP for
 * the last dungeon.
 */
using UnityEngine;
using System.Collections.Generic;

public class LastDungeonStats
{
	public BaseClass Character;

	public List<BaseClass> CharactersKilled = new List<BaseClass> ();

	/// <summary>
	/// Leaves the totals at their defaults and CharactersKilled empty.
	/// </summary>
	public LastDungeonStats() {
		// Necessary for serialization
	}

	public LastDungeonStats (BaseClass bc)
	{
		StartingGuildLoyalty = bc.Loyalty;
		StartingXP = bc.XP;

		// Zero out stats
		DamageDealt = 0.0f;
		DamageTaken = 0.0f;
		AmountHealed = 0.0f;
		CharactersKilled = new List<BaseClass>();
	}

	public float DamageDealt { get; protected set; }

	public float DamageTaken { get; protected set; }

	public float AmountHealed { get; protected set; }

	public float StartingGuildLoyalty{ get; protected set; }

	public int StartingXP{ get; protected set; }

	public void DealDamage(float amount, BaseClass target)
	{
		// A target counts as killed only if it is already dead when damage is recorded, and it is
		// listed once however many more hits it takes.
		if (!target.IsAlive && !CharactersKilled.Contains(target)) {
			CharactersKilled.Add(target);
		}

		// Save stats
		DamageDealt += Mathf.Round(amount);

		// Mirrors the hit into the target's own stats with Character as the attacker, so both
		// sides record the same damage.
		target.LastDungeonStats.ReceiveDamage(amount, Character);
	}

	public void ReceiveDamage(float amount, BaseClass attacker)
	{
		// Save stats
		DamageTaken += Mathf.Round(amount);
	}

	public void HealedCharacter(float amount, BaseClass target)
	{
		// Save stats
		AmountHealed += Mathf.Round(amount);
	}
}
