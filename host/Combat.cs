using System;
using UnityEngine;

public static partial class GameHost
{
	static void CombatParts(string where)
	{
		if (where == "Prefabs")
		{
			// The skills' hit effects: the magic impact (its MagicHitEffect below the root) and the conjurer's hit, whose first
			// child carries the art's damage callback.
			Prefab("Prefabs/Combat/SpriteEffects/MagicImpact/MagicImpact.prefab", "prefabs", null);
			Obj("MagicImpact/Effect", null, typeof(SpriteRenderer), typeof(Animator), typeof(MagicHitEffect));
			Prefab("Prefabs/Combat/CharacterAbilities/Enemies/SoulConjurer/Attack0/SoulConjurerHitEffect.prefab", "prefabs", null);
			Obj("SoulConjurerHitEffect/Effect", null, typeof(SpriteRenderer), typeof(Animator), typeof(AbilityArtPrefabBase));
		}
	}
}
