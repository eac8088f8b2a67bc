/// <summary>
/// Eight dialogue sources; the trailing NUM_TYPES equals 8 and can size arrays.
/// </summary>
public enum DialogueCategoryTypes
{
	DYNAMIC_DIALOGUE,
	QUEST,
	REST_EVENT,
	NPC,
	STORE,
	CODEX,
	CINEMATIC,
	SCRIPTED_EVENT,
	NUM_TYPES
}
