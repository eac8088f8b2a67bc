/*
 * Catalogs injury effects, from bleed and death chances to stat reductions and movement limits,
 * each valued by its declared position, with TOTAL closing the list.
 */
using UnityEngine;

public enum InjuryEffectEnum
{
	ChanceToBleed,						//0
	ChanceToLoseTurnOnHit,				//1
	TakeExtraDamagePercentFromHit,		//2
	TakeExtraDamageFromHit,				//3
	ChanceToDieOnHit,						//4
	FocusRegenMinus,						//5
	SubStatReduction,						//6
	/// <summary>
	/// The index comments stop at 6; this member continues the sequence at 7.
	/// </summary>
	CoreStatReduction,
	AllCoreStatsReduction,
	SubStatPercReduction,
	CoreStatPercReduction,
	DodgeReduction,
	BlockReduction,
	UnableToSprint,
	CoreStatReductionAfterRoundsOfCombat,
	SubStatReductionAfterRoundsOfCombat,
	SpellsDealLessDamage,
	MeleeAttackReduction,
	SprintingTakesDamage,
	MovingTakesDamage,
	ChanceToWorsenInjuryInCombat,
	AlwaysInDownedState,
	Dead,
	AmbushedChance,
	DisableMovementChance,
	CritChanceReduced,
	CritDamageReduced,
	TakeDmgWhenAttacking,
	TakeDamageFromBlock,
	IncreasedChanceToBeCrit,
	IncomingHealsReduced,
	DisableMovementAbilities,
	MovingEndsTurn,
	FocusCostIncrease,
	EveryActionButWaitingTakesDmg,
	/// <summary>
	/// TOTAL follows the last effect, so its value equals the number of effects before it, 35.
	/// </summary>
	TOTAL
}
