/*
 * Fills and sizes a tooltip panel for a player skill in one of two layouts. The full layout shows
 * cost, range, cast time, a damage-type icon and a hex preview animation. The minimal layout shows
 * only name and description. Start takes the skill from the hovered SkillUI when there is one,
 * SetSkill stores it, and SetText picks the layout from the skill's minimalDetails flag. In the
 * full layout SetInfo runs before SetIcons, because SetIcons places the divider and sets the panel
 * height from the description that SetInfo wrote. The tooltip destroys itself when a combat turn
 * starts, through an event subscription held while it is enabled.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HardShellStudios.CompleteControl;

public class AbilityToolTipUi : ShowHideOnMouseOverObjBase
{
	public TextMeshProUGUI NameText;
	public TextMeshProUGUI RankText;
	public TextMeshProUGUI DescriptionText;
	public TextMeshProUGUI CostValue;
	public TextMeshProUGUI RangeValue;
	public TextMeshProUGUI CastTimeValue;
	public TextMeshProUGUI Icon;
	
	public Animator			HexPreviewAnimator;
	public Image Divider;
	public Image TopDivider;
	public Image ChargesIcon;
	public Image RangeIcon;
	public Image CastTimeIcon;
	
	[SerializeField]
	protected RectTransform mRectTransform;
	protected RectTransform mMouseOverObjectTransform;
	
	protected PlayerSkill mSkill;

	protected virtual void Start() {
		if( MouseOverObject != null && MouseOverObject.GetComponent<SkillUI>() != null ) {
			SetSkill(MouseOverObject.GetComponent<SkillUI>().Skill as PlayerSkill);
		}
	}
	public void OnEnable()
	{
		EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
	}
	public void OnDisable()
	{
		EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
	}
	/// <summary>
	/// Any combat turn start removes the tooltip, whichever character's turn it is; the user
	/// argument is not read.
	/// </summary>
	private void Instance_OnStartCombatTurnEvent(BaseClass user) {
		Destroy( this.gameObject );
	}

	public void SetSkill(PlayerSkill skill)
	{
        mSkill = skill;
        SetText();
    }
    protected virtual void SetInfo( )
    {
		HexPreviewAnimator.gameObject.SetActive( true );
		if(MouseOverObject != null) {
			// The hotkey label comes from inputIds at the hovered SkillUI's AbilityIndex, so that
			// index must lie between 0 and 13.
			NameText.SetText( mSkill.Name + " <color=#A0A0A0>[" + hInput.GetPrimaryKeyName(inputIds[MouseOverObject.GetComponent<SkillUI>().AbilityIndex] ) + "]</color>");
		} else {
			NameText.SetText( mSkill.Name );
		}
        NameText.color = Resist.GetResistColor( Resist.GetResistFromDamageType( mSkill.DamageType ) );
		RankText.SetText( LocalizationManager.GetTranslation( "tio_AbilityRank", mSkill.UpgradeData.Rank.ToString() ) );
		string description = mSkill.Description;
		// When extra info is not empty, it is added in red below the description after a blank
		// line.
		if ( mSkill.ExtraToolTipInfo != string.Empty )
		{
			description += "\n\n<color=#B32422>" + mSkill.ExtraToolTipInfo + "</color>";
		}
		DescriptionText.SetText( description );
		
		CostValue.SetText( mSkill.UsesRemaining.ToString() );
		RangeValue.SetText( mSkill.ToolTipInfo.range );
		CastTimeValue.SetText( mSkill.ToolTipInfo.castTimeInfo );
		HexPreviewAnimator.SetTrigger( mSkill.ToolTipInfo.hexPreviewAnim );
    }

	/// <summary>
	/// Hotkey input ids in ability-slot order; a SkillUI's AbilityIndex picks one of these fourteen
	/// entries.
	/// </summary>
	private static string[] inputIds = new string [] { 	
		tioInput.HOTKEY_0, 
		tioInput.HOTKEY_1, 
		tioInput.HOTKEY_2, 
		tioInput.HOTKEY_3, 
		tioInput.HOTKEY_4, 
		tioInput.HOTKEY_5, 
		tioInput.HOTKEY_6, 
		tioInput.HOTKEY_7, 
		tioInput.HOTKEY_8, 
		tioInput.HOTKEY_9, 
		tioInput.HOTKEY_10, 
		tioInput.HOTKEY_11, 
		tioInput.HOTKEY_12, 
		tioInput.HOTKEY_13 };
	private void SetMinimalInfoLayout( )
	{
		HexPreviewAnimator.gameObject.SetActive( false );
		ChargesIcon.gameObject.SetActive( false );
		RangeIcon.gameObject.SetActive( false );
		CastTimeIcon.gameObject.SetActive( false );
		// mSkill can be null on the SetText(text, desc) path, which writes its own name and
		// description right after this layout runs.
		if(mSkill != null) {
			if(MouseOverObject != null) {
				NameText.SetText( mSkill.Name + " <color=#A0A0A0>[" + hInput.GetPrimaryKeyName(inputIds[MouseOverObject.GetComponent<SkillUI>().AbilityIndex] )+ "]</color>" );
			} else {
				NameText.SetText( mSkill.Name );
			}
		}
		NameText.rectTransform.anchoredPosition = new Vector2( -25, -7 );
		
		RankText.SetText( string.Empty );
		
		
		TopDivider.rectTransform.anchoredPosition = new Vector2( 10, -34 );
		if(mSkill != null) {
			string description = mSkill.Description;
			if ( mSkill.ExtraToolTipInfo != string.Empty )
			{
				description += "\n\n<color=#B32422>" + mSkill.ExtraToolTipInfo + "</color>";
			}
			DescriptionText.SetText( description );
		}
		// The description sits 14 units below the top divider, at y -48; the panel height becomes
		// 48 plus the text's preferred height plus 8, e.g. 116 for a 60-unit description.
		DescriptionText.rectTransform.anchoredPosition = TopDivider.rectTransform.anchoredPosition - new Vector2( 0, 14 );
		CostValue.SetText( string.Empty );
		RangeValue.SetText( string.Empty );
		CastTimeValue.SetText( string.Empty );
		
		Divider.gameObject.SetActive( false );
		mRectTransform.sizeDelta = new Vector2( mRectTransform.sizeDelta.x,-DescriptionText.rectTransform.anchoredPosition.y + DescriptionText.preferredHeight+ 8);
    }
    protected virtual void SetText()
    {
		if( !mSkill.ToolTipInfo.minimalDetails ) {
			SetInfo();
			SetIcons();
		} else {
			SetMinimalInfoLayout();
		}
	}
	public void SetText(string text, string desc) {
		// The layout runs first, so the name and description it writes are then replaced by the
		// given strings.
		SetMinimalInfoLayout();
		NameText.SetText( text );
		DescriptionText.SetText( desc );
	}
    protected virtual void SetIcons( )
    {
		ResistType resist = Resist.GetResistFromDamageType( mSkill.DamageType );
		if ( resist !=  ResistType.NONE)
		{
			// The resist enum value indexes LargeIconPrefab to name a TextMeshPro sprite; for NONE
			// the icon text is left as it was.
			Icon.SetText("<sprite name=\"" + Resist.LargeIconPrefab[(int)resist] + "\"/>" );
		}
		
		// Heights stack downward: with the description at y -50 and 80 high, the desired y is
		// -135, the divider goes to -140 and the panel height becomes 155.
		float desiredYPosition = DescriptionText.rectTransform.anchoredPosition.y - DescriptionText.preferredHeight - 5;
		Divider.rectTransform.anchoredPosition = new Vector2(10,desiredYPosition - 5);
        mRectTransform.sizeDelta = new Vector2(mRectTransform.sizeDelta.x, -Divider.rectTransform.anchoredPosition.y + 15);
    }
}
