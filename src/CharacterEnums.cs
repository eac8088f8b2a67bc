namespace CharacterEnums
{
	/// <summary>
	/// Core stats. The first six follow the order BaseClass fills them from a class config (STR,
	/// DEX, INT, CHA, CON, WIS); LCK and PIS come after them.
	/// </summary>
	public enum CharacterStats
	{
		STR,
		DEX,
		INT,
		CHA,
		CON,
		WIS,
		LCK,
		PIS
	}

	/// <summary>
	/// Sub stats, 13 of them; classes index the list by number (0 is HP, 3 is evasion, 5 is crit
	/// chance).
	/// </summary>
	public enum CharacterSubStats
	{
		HP,
		ATK,
		DEF,
		EVA,
		ACCURACY,
		CRIT_CHANCE,
		CRIT_DAMAGE,
		SPD,
		PER,
		SPIRIT,
		FOCUS,
		MOV,
		SPRINT
	}
}
