/*
 * Confirmation screen shown before camping. It fills its localized texts on enable, starts a rest
 * through RestingManager on confirm, and destroys itself on either confirm or cancel.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class PreCampingScreen : InputHandlerBase
{
	[SerializeField]
	private TextMeshProUGUI ConfirmText;
	[SerializeField]
	private TextMeshProUGUI CancelText;
	[SerializeField]
	private TextMeshProUGUI Header;
	[SerializeField]
	private TextMeshProUGUI Description;
	[SerializeField]
	private TextMeshProUGUI RemainingCamps;
	[SerializeField]
	private TioScrollRect ItemsScrollRect;

	public override void OnEnable()
	{
		base.OnEnable();

		Header.SetText(ScriptLocalization.tio_PreCampHeader);
		Description.SetText(ScriptLocalization.tio_PreCampDescription);
		ConfirmText.SetText(ScriptLocalization.tio_Confirm);
		CancelText.SetText(ScriptLocalization.tio_Cancel);


		// Remaining camps is a fixed value of 1 here.
		RemainingCamps.SetText(LocalizationManager.GetTranslation("tio_RemainingCamps", "1"));
	}

	protected override void OnDisable()
	{
		CameraAnimManager.Instance.Effects.UnDoBlur();
		base.OnDisable();
	}

	public void OnConfirm()
	{
		// Start a resting event
		RestingManager.Instance.StartRest();
		// Confirming reuses OnCancel, so both paths end by destroying this screen.
		OnCancel();
	}

	public void OnCancel()
	{
		Destroy(gameObject);
	}
}
