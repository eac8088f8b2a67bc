/// <summary>
/// Guild hall screen of the stables: the stable master and the mounts' training. The guild hall UI shows and hides it.
/// </summary>
public class StableScreen : BaseGuildHallUiScreen
{
    public override void OnChangeVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
