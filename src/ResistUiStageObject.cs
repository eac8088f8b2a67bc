/// <summary>
/// In Awake, builds a tooltip Item under a new ShortGuid from the inspector name and description
/// strings, then registers it with SetToolTipItemInfo.
/// </summary>
public class ResistUiStageObject : ShowTooltip
{
  private Item mToolTipInfo = new Item(ShortGuid.NewGuid());
  public string ToolTipName = "Placeholder";
  public string ToolTipDesc = "Placeholder";

  public void Awake()
  {
    this.mToolTipInfo.itemName = this.ToolTipName;
    this.mToolTipInfo.itemDesc = this.ToolTipDesc;
    this.SetToolTipItemInfo(this.mToolTipInfo);
  }
}
