/// <summary>
/// Twenty-one game modes numbered 0 to 20 in declaration order. The trailing NUM_STATES equals 21
/// and works as their count.
/// </summary>
public enum GameState
{
	PlayerControl,
	MainMenu,
	Inventory,
	ViewMap,
	ViewQuestJournal,
	ViewOptionsMenu,
	ChangingOptions,
	PreparingForDungeon,
	VisitingTown,
	Combat,
	WorldEvent,
	EndOfQuestResults,
	RestingInDungeon,
	ShuttingDown,
	ChangingPartyOrder,
	InTransitionTonNewArea,
	Cinematic,
	ScriptedEvent,
	EndOfCombat,
	UsingItem,
	DungeonTileView,
	NUM_STATES
}
