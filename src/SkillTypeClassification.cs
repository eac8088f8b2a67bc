/// <summary>
/// What a skill does, read by the AI and by injury effects (melee or spell damage).
/// </summary>
public enum SkillTypeClassification
{
	UNDEFINED,
	NONE,
	MELEE_DMG,
	RANGE_DMG,
	SPELL_DMG,
	SPELL_BUFF,
	SPELL_DEBUFF,
	BUFF_SELF,
	MOVE,
	SUMMON_UNIT
}
