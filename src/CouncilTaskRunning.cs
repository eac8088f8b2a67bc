/// <summary>
/// Six council tasks, paired by role: battlemaster, emissary and spymaster.
/// </summary>
public enum CouncilTaskRunning
{
	BattlemasterTeach,
	BattlemasterDiscipline,
	EmissaryToCity,
	EmissaryToHouse,
	SpymasterSpreadRumors,
	SpymasterSpy
}
