/// <summary>
/// Skill bar slots (SkillbarUI.GetSkill indices) by the skill they hold: slot 0 is the weapon
/// attack, 1 to 6 the class abilities (Return to Cinder is the Pyrolancer's fourth), then Move,
/// Undo, Swap, Use Item, Flee, Guard and Wait.
/// </summary>
public static class AbilityType
{
	public const int WEAPON_UNLOCK1 = 0;
	public const int ONEHAND_OFFENSIVE = 1;
	public const int ONEHAND_2_OFFENSIVE = 2;
	public const int RETURN_TO_CINDER = 4;
	public const int USE_ITEM = 10;
	public const int WAIT = 13;
}
