/*
 * Drives the HUD system buttons from controller input and fades the HUD around combat. A selection
 * index starts at -1, meaning nothing is selected. The augment button picks the first button and
 * hides the reticle, horizontal input moves the highlight, and confirm clicks the highlighted
 * button. Combat start fades the HUD out and blocks input to it; combat end fades it back in and
 * restores interaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SystemUi : InputHandlerBase
{
	[SerializeField]
	private SystemHudButton Inventory;
	[SerializeField]
	private SystemHudButton CharacterSheet;
	[SerializeField]
	private SystemHudButton Journal;
	[SerializeField]
	private SystemHudButton OptionsMenu;

	/// <summary>
	/// Button order for horizontal navigation, built in Start: Inventory, the optional
	/// CharacterSheet, Journal, then OptionsMenu.
	/// </summary>
	private List<SystemHudButton> Buttons = new List<SystemHudButton>();
	/// <summary>
	/// -1 means no button is selected. The confirm and horizontal cases ignore input until the
	/// augment button sets it.
	/// </summary>
	private int CurButton = -1;

	private void Start()
	{
		Buttons.Add(Inventory);
		if (CharacterSheet != null) { Buttons.Add(CharacterSheet); }
		Buttons.Add(Journal);
		Buttons.Add(OptionsMenu);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.AUGMENT_BUTTON, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.HORIZ, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, HandleInput, this));

		// Unsubscribed in OnDisable.
		EventManager.Instance.OnCombatStart += OnCombatStart;
		EventManager.Instance.OnCombatEnd += OnCombatEnd;
	}

	protected override void OnDisable()
	{
		EventManager.Instance.OnCombatStart -= OnCombatStart;
		EventManager.Instance.OnCombatEnd -= OnCombatEnd;
		base.OnDisable();
	}

	private void OnCombatStart()
	{
		StartCoroutine(Fader(false));
	}

	private void OnCombatEnd(EndOfCombatReason reason)
	{
		StartCoroutine(Fader(true));
	}

	private IEnumerator Fader(bool fadeIn)
	{
		CanvasGroup cg = this.GetComponent<CanvasGroup>();
		// Interaction is switched off in both directions; only a completed fade-in turns it back
		// on.
		cg.interactable = false;
		cg.blocksRaycasts = false;
		if (fadeIn)
		{
			while (cg.alpha < 1) {
				// Alpha changes by 3 per second, so a full fade takes about a third of a second
				// (about 20 frames at 60 fps). The clamp after the loop removes any overshoot.
				cg.alpha += 3* Time.deltaTime;
				yield return null;
			}
			cg.alpha = 1;
			cg.interactable = true;
			cg.blocksRaycasts = true;
		}
		else
		{
			while (cg.alpha > 0)
			{
				cg.alpha -= 3 * Time.deltaTime;
				yield return null;
			}
			cg.alpha = 0;
		}
	}

	private bool HandleInput(TioInputAction action, float inputValue)
	{
		switch (action)
		{
		case TioInputAction.CONFIRM:
			if (!TioInputManager.Instance.ReticleVisible && inputValue != 0 && CurButton != -1)
			{
				Buttons[CurButton].OnPointerClick(null);
			}
			break;
		case TioInputAction.CANCEL:
			// Clears the selection only while the reticle is visible.
			if (TioInputManager.Instance.ReticleVisible && inputValue != 0)
			{
				CurButton = -1;
			}
			break;
		case TioInputAction.MOVE_HORIZ:
		case TioInputAction.HORIZ:
			if (!TioInputManager.Instance.ReticleVisible && CurButton != -1)
			{
				if (inputValue < 0)
				{
					Buttons[CurButton].OnPointerExit(null);
					// The index is clamped to the list, so pressing left on the first button exits
					// and re-enters that same button.
					CurButton = Mathf.Max(0, CurButton - 1);
					Buttons[CurButton].OnPointerEnter(null);
					return true;
				}
				else if (inputValue > 0)
				{
					Buttons[CurButton].OnPointerExit(null);
					CurButton = Mathf.Min(Buttons.Count - 1, CurButton + 1);
					Buttons[CurButton].OnPointerEnter(null);
					return true;
				}
			}
			break;
		case TioInputAction.AUGMENT_BUTTON:
			if (inputValue != 0)
			{
				// A non-zero press returns true even when a button is already selected or the
				// reticle is hidden. The first button is selected only when the reticle is visible
				// and nothing is selected.
				if (TioInputManager.Instance.ReticleVisible && CurButton == -1)
				{
					CurButton = 0;
					TioInputManager.Instance.SetReticleVisible(false);
					Buttons[CurButton].OnPointerEnter(null);
				}
				return true;
			}
			break;
		}
		return false;
	}
}
