/// <summary>
/// Two attack sound categories: BLADE is 0 and FIST is 1.
/// </summary>
public enum AttackAudioType
{
	BLADE,
	FIST
}
