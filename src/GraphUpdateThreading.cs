/// <summary>
/// Three choices for the thread on which graph updates run.
/// </summary>
public enum GraphUpdateThreading
{
	UnityThread,
	SeparateThread,
	SeparateAndUnityInit
}
