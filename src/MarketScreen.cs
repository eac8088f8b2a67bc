/// <summary>
/// Guild hall screen of the market: its traders and connections. The guild hall UI shows and hides it.
/// </summary>
public class MarketScreen : BaseGuildHallUiScreen
{
    public override void OnChangeVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
