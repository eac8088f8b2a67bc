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
		else if (where == "Stage:sewer0_layout0_ThemeBasic")
		{
			// The sewer stage's fight area holds a barrel that can be broken and a patch of mud, each over one grid cell,
			// which claims it when the grid is laid under the stage.
			var barrel = OnCell("sewer0_layout0_ThemeBasic/Layout/Scene/Obstacles/Barrel", 0, 10, typeof(CombatGridObstacle)).GetComponent<CombatGridObstacle>();
			barrel.IsTargettable = true;
			barrel.Health = 100f;
			OnCell("sewer0_layout0_ThemeBasic/Layout/Scene/GroundEffects/Mud", 4, 9, typeof(MudTile));
		}
	}

	// A stage object with a 2D collider and an animator, over the cell at row r and column c of the grid that the stage's
	// DungeonTile places.
	static GameObject OnCell(string path, int r, int c, Type script)
	{
		var tile = Obj(path.Substring(0, path.IndexOf("/Scene/") + 6)).GetComponent<DungeonTile>();
		var go = Obj(path, null, typeof(BoxCollider2D), typeof(Animator), script);
		go.transform.localPosition = new Vector3(tile.CellGridX, tile.CellGridY, 0f) + CellPosition(r, c);
		return go;
	}
}
