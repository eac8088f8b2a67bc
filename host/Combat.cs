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
			// The bowmen's figures loose an arrow from their attack clip (ShootArrowAnimHelper, beside the figure's animator);
			// the arrow's flight lands the hit.
			Prefab("Prefabs/Combat/Objects/ArrowProjectile.prefab", "prefabs", null, typeof(SpriteRenderer));
			// A party panel's injury icons, one per body part, each with the tooltip listing the part's injuries.
			var injuryTip = Template("InjuryTooltip", typeof(ShowHideOnMouseOverObjBase), typeof(InjuryTooltip));
			foreach (var part in new[] { "Head", "Torso", "Arm", "Leg" })
				Obj("TioPlayerStats/" + part + "Injury", null, typeof(UnityEngine.UI.Image), typeof(InjuryIconUI)).GetComponent<InjuryIconUI>().ObjectToShowHide = injuryTip;
			// The combat tutorial's stage, a sewer layout that the tutorial's Yarn shows (no trap on it): its fight plays
			// the tutorial's scripted steps on the party's turns.
			Stage("Prefabs/Dungeons/Sewer/_SCENES/Layouts/Basic/CombatTutorial.prefab");
			Obj("CombatTutorial/Layout/Scene").GetComponent<DungeonTile>().ForcedDialogueToPlayOnTurn = new[] { "CombatTutorial0" };
			// The party gathers on the middle row's left, two cells right of where it appears; the ambusher stands far right.
			Obj("CombatTutorial/Layout/Scene/SpawnLocation").transform.localPosition = new Vector3(0f, 720f, 0f) + CellPosition(2, 2);
			Obj("CombatTutorial/Layout/Scene/SpawnLocation/NPC0").transform.localPosition = CellPosition(2, 12) - CellPosition(2, 2);
			Obj("CombatTutorial/Layout/Scene/DungeonTrap").SetActive(false);
			foreach (var bowman in new[] { "SkeletonArcher", "OutlawMarksman" }) Obj(bowman + "/Render/character", null, typeof(ShootArrowAnimHelper));
		}
		else if (where == "Dungeon")
		{
			// The top UI layer that hover tooltips (an injury icon's) open on, as on the world map.
			Obj("UiTop", "UiTop");
		}
		else if (where == "Stage:sewer0_layout0_ThemeBasic")
		{
			// The sewer stage's fight area holds a barrel that can be broken and a patch of mud, each over one grid cell,
			// which claims it when the grid is laid under the stage.
			var barrel = OnCell("sewer0_layout0_ThemeBasic/Layout/Scene/Obstacles/Barrel", 0, 10, typeof(CombatGridObstacle)).GetComponent<CombatGridObstacle>();
			barrel.IsTargettable = true;
			barrel.Health = 100f;
			OnCell("sewer0_layout0_ThemeBasic/Layout/Scene/GroundEffects/Mud", 4, 9, typeof(MudTile));
			// A fallen pillar that the stage's obstacle generator sets on the cell nearest to it, and a pickup lying on a cell.
			var generator = Obj("sewer0_layout0_ThemeBasic/Layout/Scene/ObstacleGenerator", null, typeof(CustomObstacleGenerator)).GetComponent<CustomObstacleGenerator>();
			generator.ObstaclesParent = Obj("sewer0_layout0_ThemeBasic/Layout/Scene/ObstacleGenerator/Obstacles").transform;
			OnCell("sewer0_layout0_ThemeBasic/Layout/Scene/ObstacleGenerator/Obstacles/Pillar", 1, 12, typeof(SpriteRenderer));
			OnCell("sewer0_layout0_ThemeBasic/Layout/Scene/Collectables/Pickup", 1, 8, typeof(CombatGridCollectable));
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
