/*
 * Runs the camp setup and rest screen. The player picks a camp length (short 3, medium 5 or long 8
 * from the buttons, or stepped between 2 and the pip count), up to two lookouts, and incense whose
 * summed time cost must fit that length. After each change the screen refreshes the time text,
 * effect lists, pips and disruption details. Pressing the begin button ends the setup phase, which
 * locks the length, time and lookout-toggle handlers. It then starts two coroutines side by side:
 * one fills a pip per time unit, and the other burns each chosen incense in turn and applies its
 * effects to the living party. Once the meter finishes, the same button closes the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CampingScreen : InputHandlerBase 
{
	[SerializeField]
	private TioScrollRect LookoutList;
	[SerializeField]
	private TioScrollRect IncenseList;
	[SerializeField]
	private TextMeshProUGUI Header;
	[SerializeField]
	private TextMeshProUGUI CampLengthText;
	[SerializeField]
	private TextMeshProUGUI LookoutText;
	[SerializeField]
	private TextMeshProUGUI EffectsOfIncenseText;
	[SerializeField]
	private TextMeshProUGUI SecondaryEffectsOfIncenseText;
	[SerializeField]
	private TextMeshProUGUI CampingButtonText;
	[SerializeField]
	private TextMeshProUGUI EffectsOfIncenseHeader;
	[SerializeField]
	private TextMeshProUGUI SecondaryEffectsOfIncenseHeader;
	[SerializeField]
	private TextMeshProUGUI IncenseHeaderText;
	[SerializeField]
	private TextMeshProUGUI IncenseTimeText;
	[SerializeField]
	private TextMeshProUGUI DetailsText;
	[SerializeField]
	private UiHintObject HintLeftBtn;
	[SerializeField]
	private UiHintObject HintRightBtn;
	[SerializeField]
	private PlayerStatsCampingUI[] Portraits;
	[SerializeField]
	private GameObject IncenseAnimHighlight;
	[SerializeField]
	private GameObject IncenseAnimDefault;

	/// <summary>
	/// Incense chosen for this camp, in selection order. ChooseIncense toggles membership, and
	/// DoRest burns the items in this order.
	/// </summary>
	public List<CampingIncense> IncenseSelected = new List<CampingIncense>();
	public Button BeginCampButton;
	/// <summary>
	/// A null lookout is an empty slot. Each filled slot lowers the disruption chance by 2 and is
	/// left out of secondary incense effects.
	/// </summary>
	public BaseClass Lookout0;
	public BaseClass Lookout1;
	public GameObject IncensePopupPrefab;
	public Button ShortLengthButton;
	public Button MediumLengthButton;
	public Button LongLengthButton;
	[SerializeField]
	private Transform TimePipsTransform;
	/// <summary>
	/// Filled from TimePipsTransform's children in OnEnable. Its count is the upper bound AddTime
	/// enforces on CurTimeLength.
	/// </summary>
	private List<Image> TimePips = new List<Image>();
	/// <summary>
	/// Camp length in time units. The buttons set 3, 5 or 8 directly, while AddTime and RemoveTime
	/// step it between 2 and the pip count.
	/// </summary>
	private int CurTimeLength;
	[SerializeField]
	private Animator TimeRemainingAnimator;
	/// <summary>
	/// Holds the spawned popup so DestroyIncensePop can remove it, including from OnDisable.
	/// </summary>
	private GameObject CampingIncenseSelectionPop;
	/// <summary>
	/// Cleared by OnBeginCampButton. The length, time and lookout-toggle handlers return early once
	/// it is false.
	/// </summary>
	public bool InSetupPhase = true;
	/// <summary>
	/// Seconds per time unit. It scales both the pip meter and each incense burn.
	/// </summary>
	private readonly float timePerUnit = 1.0f;
	/// <summary>
	/// Set when the meter finishes, so the next press of the begin button destroys the screen.
	/// </summary>
	private bool CloseOnContinue;

	public override void OnEnable()
	{
		base.OnEnable();
		Header.SetText(ScriptLocalization.tio_CampingHeader);
		EffectsOfIncenseHeader.SetText(ScriptLocalization.tio_CampingPrimaryEffectsHeader);
		SecondaryEffectsOfIncenseHeader.SetText(ScriptLocalization.tio_CampingSecondaryEffectsHeader);
		CampingButtonText.SetText(ScriptLocalization.tio_BeginCampingButton);
		EffectsOfIncenseText.SetText(string.Empty);
		SecondaryEffectsOfIncenseText.SetText(string.Empty);
		// Starts with the same values UpdateDetailsText produces when both lookout slots are
		// empty: chance 10 and 0 lookouts.
		DetailsText.SetText(LocalizationManager.GetTranslation("tio_CampDisruptChance", 
			"10", "0", "2"));
		HintLeftBtn.SetHint(TioInputAction.PREV_TAB, string.Empty);
		HintRightBtn.SetHint(TioInputAction.NEXT_TAB, string.Empty);
		ShortLengthButton.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_CampBtnShort);
		MediumLengthButton.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_CampBtnMed);
		LongLengthButton.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_CampBtnLong);
		// Only the short button's highlight is left untouched, matching the default length of 3
		// set below.
		MediumLengthButton.GetComponent<Image>().enabled = false;
		LongLengthButton.GetComponent<Image>().enabled = false;
		foreach (Transform t in TimePipsTransform)
		{
			TimePips.Add(t.GetComponent<Image>());
		}
		CurTimeLength = 3;
		UpdateIncenseTimeText();

		// Set info on all party portraits
		IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
		for (int i = 0; i < party.Count; i++)
		{
			// Assumes the alive party is no larger than Portraits. Portraits past the party count
			// are hidden by the next loop.
			PlayerStatsCampingUI portrait = Portraits[i];
			portrait.SetCharacter(party[i]);
		}
		// If we don't have a 4th party member, deactivate the extra portrait
		for (int i = party.Count; i < Portraits.Length; i++)
		{
			PlayerStatsCampingUI portrait = Portraits[i];
			portrait.gameObject.SetActive(false);
		}
		// Undone by OnDisable.
		CameraAnimManager.Instance.Effects.DoBlur();
	}

	public void OnShortBtnClicked()
	{
		if (!InSetupPhase)
		{
			return;
		}
		ShortLengthButton.GetComponent<Image>().enabled = true;
		MediumLengthButton.GetComponent<Image>().enabled = false;
		LongLengthButton.GetComponent<Image>().enabled = false;
		CurTimeLength = 3;
		UpdateIncenseTimeText();
	}

	public void OnMediumBtnClicked()
	{
		if (!InSetupPhase)
		{
			return;
		}
		ShortLengthButton.GetComponent<Image>().enabled = false;
		MediumLengthButton.GetComponent<Image>().enabled = true;
		LongLengthButton.GetComponent<Image>().enabled = false;
		CurTimeLength = 5;
		UpdateIncenseTimeText();
	}

	public void OnLongBtnClicked()
	{
		if (!InSetupPhase)
		{
			return;
		}
		ShortLengthButton.GetComponent<Image>().enabled = false;
		MediumLengthButton.GetComponent<Image>().enabled = false;
		LongLengthButton.GetComponent<Image>().enabled = true;
		CurTimeLength = 8;
		UpdateIncenseTimeText();
	}

	/// <summary>
	/// Starts at 10 and subtracts 2 for each filled slot, so two lookouts show a chance of 6 with a
	/// count of 2.
	/// </summary>
	private void UpdateDetailsText()
	{
		// Update camping characteristics based on the number of lookouts
		int disruptionChance = 10;
		int numLookouts = 0;
		if (Lookout0 != null)
		{
			disruptionChance -= 2;
			numLookouts++;
		}
		if (Lookout1 != null)
		{
			disruptionChance -= 2;
			numLookouts++;
		}
		DetailsText.SetText(LocalizationManager.GetTranslation("tio_CampDisruptChance",
			disruptionChance.ToString(), numLookouts.ToString(), "2"));
	}

	/// <summary>
	/// Toggles a character as lookout: it fills the first free slot not already holding them,
	/// otherwise it clears the slot that does. With A in slot 0 and slot 1 empty, selecting A skips
	/// both fill branches and empties slot 0. With both slots full, selecting a third character
	/// changes nothing.
	/// </summary>
	public void OnWatchSelected(BaseClass character)
	{
		if (!InSetupPhase)
		{
			return;
		}
		if (Lookout0 == null && Lookout1 != character)
		{
			Lookout0 = character;
			UpdateDetailsText();
			return;
		}
		if (Lookout1 == null && Lookout0 != character)
		{
			Lookout1 = character;
			UpdateDetailsText();
			return;
		}
		if (Lookout0 == character)
		{
			Lookout0 = null;
		}
		else if (Lookout1 == character)
		{
			Lookout1 = null;
		}
		UpdateDetailsText();
	}

	/// <summary>
	/// Sums TimeCost over the selection; an empty selection gives 0.
	/// </summary>
	private int GetTotalTimeCostOfIncenseSelected()
	{
		var total = 0;
		foreach (var incense in IncenseSelected)
		{
			total += incense.TimeCost;
		}
		return total;
	}

	public void UpdateIncenseTimeText()
	{
		int totalTimeCost = GetTotalTimeCostOfIncenseSelected();
		// Set the incense time text
		int timeUnspent = CurTimeLength - totalTimeCost;
		// Overspending can happen when RemoveTime shrinks the length after selection. For example,
		// a length of 5 with cost 5, stepped down to 4, gives -1: the begin button is disabled and
		// the -1 is wrapped in red.
		if (timeUnspent < 0)
		{
			BeginCampButton.interactable = false;
			//color the time text red to signify overspending
			IncenseTimeText.SetText(LocalizationManager.GetTranslation("tio_CampingUnspentTime",
				"<color=red>" + timeUnspent + "</color>"));
		}
		else
		{
			BeginCampButton.interactable = true;
			IncenseTimeText.SetText(LocalizationManager.GetTranslation("tio_CampingUnspentTime",
				timeUnspent.ToString()));
		}
		//Update primary and secondary effects of campfire
		string primary = string.Empty;
		string secondary = string.Empty;
		foreach (var incense in IncenseSelected)
		{
			primary = primary + incense.GetPrimaryEffectDescription() + "\n";
			secondary = secondary + incense.GetSecondaryEffectDescription() + "\n";
		}
		EffectsOfIncenseText.SetText(primary);
		SecondaryEffectsOfIncenseText.SetText(secondary);
		UpdateTimePips();
	}

	protected override void OnDisable()
	{
		CameraAnimManager.Instance.Effects.UnDoBlur();
		DestroyIncensePop();
		base.OnDisable();
	}

	/// <summary>
	/// Swaps to the highlight art on hover. IncenseExit swaps back, and IncenseClick keeps the
	/// highlight shown.
	/// </summary>
	public void IncenseEnter()
	{
		IncenseAnimHighlight.SetActive(true);
		IncenseAnimDefault.SetActive(false);
	}

	public void IncenseExit()
	{
		IncenseAnimHighlight.SetActive(false);
		IncenseAnimDefault.SetActive(true);
	}

	public void IncenseClick()
	{
		IncenseAnimHighlight.SetActive(true);
		IncenseAnimDefault.SetActive(false);

		// Load incense selection pop
		GameObject incense = Instantiate(IncensePopupPrefab, Vector3.zero, Quaternion.identity, GameObject.Find("Canvas").transform);
		incense.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		incense.GetComponent<CampingIncenseSelectionPop>().Screen = this;
		incense.GetComponent<CampingIncenseSelectionPop>().BuildLists();
		CampingIncenseSelectionPop = incense;
	}

	public void DestroyIncensePop()
	{
		Destroy(this.CampingIncenseSelectionPop);
		CampingIncenseSelectionPop = null;
	}

	/// <summary>
	/// Sets a slot directly, without the setup-phase or duplicate checks OnWatchSelected applies.
	/// Index 0 targets slot 0 and any other index targets slot 1; passing null clears it.
	/// </summary>
	public void ChooseLookout(int index, BaseClass character)
	{
		if (index == 0)
		{
			Lookout0 = character;
		}
		else
		{
			Lookout1 = character;
		}

		UpdateDetailsText();
	}

	/// <summary>
	/// Returns true only when the incense is added. Deselecting is allowed at any time. With a
	/// length of 5, a selected cost of 3 and a new cost of 3, the sum of 6 exceeds 5, so the Extra
	/// animation trigger fires and nothing changes.
	/// </summary>
	public bool ChooseIncense(CampingIncense incense)
	{
		if (IncenseSelected.Contains(incense))
		{
			IncenseSelected.Remove(incense);
			UpdateIncenseTimeText();
			return false;
		}
		else
		{
			var totalTimeCost = GetTotalTimeCostOfIncenseSelected();
			// If we have time, you can select another incense!
			if (totalTimeCost + incense.TimeCost <= CurTimeLength)
			{
				IncenseSelected.Add(incense);
				UpdateIncenseTimeText();
				return true;
			}
			// User selected incense but is already at limit
			else
			{
				TimeRemainingAnimator.SetTrigger("Extra");
				return false;
			}
		}
	}

	public void OnBeginCampButton()
	{
		// The first press starts the rest; the press after the meter finishes closes the screen.
		if (CloseOnContinue)
		{
			Destroy(gameObject);
		}
		else
		{
			InSetupPhase = false;

			BeginCampButton.interactable = false;
			BeginCampButton.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_CampingBtnUsed);

			// Play incense lighting sound
			if (IncenseSelected.Count > 0)
			{
				FModSounds.Instance.PlayOneShot(FModEvents.LightIncense);
			}

			StartCoroutine(AnimateTimeMeter());
			StartCoroutine(DoRest());
		}
	}

	/// <summary>
	/// timePerPip works out to timePerUnit, so with a length of 3 the pips fill once more than 1, 2
	/// and 3 seconds have elapsed. At most one pip fills per frame.
	/// </summary>
	private IEnumerator AnimateTimeMeter()
	{
		// Get time to spend
		float totalTime = CurTimeLength * timePerUnit;
		float timePerPip = totalTime / CurTimeLength;
		float elapsedTime = 0;
		int curPip = 0;
		// Smooth animation over camp time
		while (curPip < CurTimeLength)
		{
			elapsedTime += Time.deltaTime;
			if (elapsedTime > timePerPip * (curPip + 1))
			{
				TimePips[curPip++].color = new Color(0.8f, 0.1f, 0.1f);
				OnTimeAdvance();
			}
			yield return null;
		}

		// Switches the button to close mode and fires the generic resting event once every pip is
		// filled.
		CloseOnContinue = true;
		BeginCampButton.interactable = true;
		BeginCampButton.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_CampingBtnFinished);
		RestingManager.Instance.PlayEvent("generic");
	}

	private void OnTimeAdvance()
	{
	}

	// Create effects in here while rest is happening for non-instant effects
	private IEnumerator DoRest()
	{
		float fillAmount = 0;
		float incenseTime = 0;
		// Incense burns one after another, each for TimeCost times timePerUnit seconds, with its
		// effects applied at the end. Costs 2 then 1 apply at about 2 and 3 seconds. A cost of 0
		// makes the float division infinite, so that item finishes after one frame.
		foreach (var incense in IncenseSelected)
		{
			fillAmount = 0;
			incenseTime = incense.TimeCost * timePerUnit;;
			while (fillAmount < 1)
			{
				fillAmount += Time.deltaTime / incenseTime;
				yield return null;
			}
			// Do the effect here
			DoIncenseEffects(incense.PrimaryEffect, true);
			DoIncenseEffects(incense.SecondaryEffect, false);
		}
	}

	/// <summary>
	/// Returns a new list holding only the unlocked entries from RestingManager.
	/// </summary>
	public List<CampingIncense> GetAvailableIncense()
	{
		List<CampingIncense> availableIncense 
			= RestingManager.Instance.AllIncense.Where(d => d.Unlocked).ToList();
		return availableIncense;
	}

	public void AddTime()
	{
		if (!InSetupPhase)
		{
			return;
		}
		// Capped at the number of pips, so a press at the cap leaves the length unchanged.
		CurTimeLength = Mathf.Min(TimePips.Count, CurTimeLength + 1);
		UpdateIncenseTimeText();
	}

	public void RemoveTime()
	{
		if (!InSetupPhase)
		{
			return;
		}
		// Floors the length at 2 time units.
		CurTimeLength = Mathf.Max(2, CurTimeLength - 1);
		UpdateIncenseTimeText();
	}

	// Update number of pips active in the bar
	private void UpdateTimePips()
	{
		// The first CurTimeLength pips become opaque white and the rest a dim tint at alpha 0.15.
		// During setup this resets any pip colour left by the meter.
		for (var i = 0; i < TimePips.Count; i++)
		{
			if (i < CurTimeLength)
			{
				TimePips[i].color = new Color(1, 1, 1, 1);
			}
			else
			{
				TimePips[i].color = new Color(0.5188679f, 0.4510913f, 0.4087309f, 0.15f);
			}
		}
	}

	/// <summary>
	/// Primary effects reach every living party member, while secondary effects skip the lookouts.
	/// Health amounts are 100, 60 and 30, and focus amounts are 35, 20 and 10. Any other effect
	/// value only logs an error.
	/// </summary>
	private void DoIncenseEffects(IncenseEffectEnum effect, bool isPrimary)
	{
		List<BaseClass> partyMembers = PartyManager.Instance.GetCurrentAliveParty().ToList<BaseClass>();
		// If this is a support effect, remove lookouts
		if (!isPrimary)
		{
			partyMembers.Remove(Lookout0);
			partyMembers.Remove(Lookout1);
		}
		switch (effect)
		{
		case IncenseEffectEnum.LargeHealthRecovery:
			foreach (BaseClass character in partyMembers)
			{
				character.HealSelf(100);
			}
			break;
		case IncenseEffectEnum.MediumHealthRecovery:
			foreach (BaseClass character in partyMembers)
			{
				character.HealSelf(60);
			}
			break;
		case IncenseEffectEnum.LowHealthRecovery:
			foreach (BaseClass character in partyMembers)
			{
				character.HealSelf(30);
			}
			break;
		case IncenseEffectEnum.LargeFocusRecovery:
			foreach (BaseClass character in partyMembers)
			{
				character.ModifyFocus(35);
			}
			break;
		case IncenseEffectEnum.MediumFocusRecovery:
			foreach (BaseClass character in partyMembers)
			{
				character.ModifyFocus(20);
			}
			break;
		case IncenseEffectEnum.LowFocusRecovery:
			foreach (BaseClass character in partyMembers)
			{
				character.ModifyFocus(10);
			}
			break;
		default:
			Debug.LogError(effect.ToString() + " isn't implemented");
			break;
		}
	}
}
