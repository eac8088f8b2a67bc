/// <summary>
/// One dialogue event, CHANGE_LOCATION, which is also the default value 0.
/// </summary>
public enum DialogueEventEnum
{
	CHANGE_LOCATION
}
