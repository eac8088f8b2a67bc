/// <summary>
/// Guild hall screen of the infirmary: its doctors and patients. The guild hall UI shows and hides it.
/// </summary>
public class HospitalScreen : BaseGuildHallUiScreen
{
    public override void OnChangeVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
