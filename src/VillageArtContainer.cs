/// <summary>
/// Unity component that declares no members of its own.
/// </summary>
public class VillageArtContainer : UnityEngine.MonoBehaviour
{
}
