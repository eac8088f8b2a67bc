/*
 * Maps each core stat enum value from 0 to 5 to its own list of per-level float values, each
 * created empty by the constructor.
 */
using System.Collections.Generic;

public class LevelUpTemplate {
	public Dictionary<CharacterEnums.CharacterStats, List<float>> CoreStatLevelValues = 
	new Dictionary<CharacterEnums.CharacterStats, List<float>>();

	public LevelUpTemplate() {
		for (int i = 0; i < 6; i++) {
			CoreStatLevelValues.Add((CharacterEnums.CharacterStats)i, new List<float>());
		}
	}
}
