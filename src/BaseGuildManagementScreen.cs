/*
 * Base for the guild management subscreens. On enable it finds the GuildManagementUi three parents
 * up, closes on cancel, and sends vertical input to that panel's category switching. Closing this
 * screen also closes the panel.
 */
using UnityEngine;

public class BaseGuildManagementScreen : InputHandlerBase
{
    [SerializeField] 
	protected TioTabs Tabs;

    public GuildManagementUi GuildManagementUiScreen;

	public BaseGuildManagementScreen ()
	{
	}

    public override void OnEnable()
    {
        base.OnEnable();
        // Precondition: a GuildManagementUi must sit exactly three levels above this object, or
        // the later calls on this field have nothing to act on.
        GuildManagementUiScreen = transform.parent.parent.parent.GetComponent<GuildManagementUi>();
        AddCloseOnCancel();
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.VERT, GuildHandleInput, this));
        
    }

    protected override void OnCloseButton()
    {
        base.OnCloseButton();
        GuildManagementUiScreen.OnClose();
    }

    private bool GuildHandleInput(TioInputAction action, float inputValue)
    {
        bool bUsedInput = false;
        switch(action)
        {
            case TioInputAction.VERT:
                // Positive input moves to the next category and negative input to the previous
                // one. Zero returns false, so the input is not consumed.
                if(inputValue > 0)
                {
                    GuildManagementUiScreen.NextCategory();
                    bUsedInput = true;
                }
                else if(inputValue < 0)
                {
                    GuildManagementUiScreen.PrevCategory();
                    bUsedInput = true;
                }
                break;
        }
        return bUsedInput;
    }

}
