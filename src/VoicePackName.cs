/// <summary>
/// Names of voice packs; FEMALE0 is the only member and the default.
/// </summary>
public enum VoicePackName
{
	FEMALE0
}
