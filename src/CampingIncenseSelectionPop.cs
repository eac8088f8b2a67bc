/*
 * Popup that lists the unlocked incense from RestingManager, shows the highlighted one's name,
 * cost and effects, and passes selections to the owning CampingScreen. BuildLists fills the scroll
 * rect with CampingIncenseListItem rows that point back here. Rows call SetIncense on highlight
 * and SelectIncense on select. Inputs registered in OnEnable all go to HandleInput, where the
 * scroll rect acts first. Screen must be assigned before BuildLists or any selection, since both
 * read it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;

	public class CampingIncenseSelectionPop : InputHandlerBase
	{
		[SerializeField]
		private GameObject ListItemPrefab = null;

		[SerializeField]
		private TioScrollRect ScrollRect = null;

		[SerializeField]
		private TextMeshProUGUI Header = null;

		[SerializeField]
		private TextMeshProUGUI IncenseNameText = null;

		[SerializeField]
		private TextMeshProUGUI CostInfoText = null;

		[SerializeField]
		private TextMeshProUGUI PrimaryEffectHeaderText = null;

		[SerializeField]
		private TextMeshProUGUI PrimaryEffecText = null;

		[SerializeField]
		private TextMeshProUGUI SecondaryEffectHeaderText = null;

		[SerializeField]
		private TextMeshProUGUI SecondaryEffecText = null;

		public CampingScreen Screen;

		public void Awake()
		{
			Header.SetText(ScriptLocalization.tio_ChooseIncense);

			Hints = new List<HintObject>();
			Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
			Hints.Add(new HintObject(TioInputAction.CONFIRM, "Select"));
			Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));
			usingController = TioInputManager.UsingController;
		}

		bool usingController = false;
		public void Update()
		{
			usingController = TioInputManager.UsingController;
		}

		public void SetIncense(CampingIncense incense)
		{
			IncenseNameText.SetText(incense.Name);
			CostInfoText.SetText(LocalizationManager.GetTranslation("tio_TimeCostX", incense.TimeCost.ToString(), true, 0, true, false, null, null));

			PrimaryEffectHeaderText.SetText(ScriptLocalization.tio_CampingPrimaryEffectsHeader);
			SecondaryEffectHeaderText.SetText(ScriptLocalization.tio_CampingSecondaryEffectsHeader);

			PrimaryEffecText.SetText(incense.GetPrimaryEffectDescription());
			SecondaryEffecText.SetText(incense.GetSecondaryEffectDescription());
		}

		public void SelectIncense(CampingIncenseListItem item, CampingIncense incense)
		{
			// The bool that ChooseIncense returns becomes the row's check mark, so the screen
			// decides whether the row shows as selected.
			item.SetIsSelected(Screen.ChooseIncense(incense));
		}

		public void OnCloseSelected()
		{
			Screen.DestroyIncensePop();
		}

		public override void OnEnable()
		{
			base.OnEnable();
			Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
			Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
			Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, HandleInput, this));

			Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.PREV_TAB, HandleInput, this));
			Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.NEXT_TAB, HandleInput, this));
			

			HasSoloFocus = true;
			UpdateHints();

			TioInputManager.Instance.SetReticleVisible(false);
		}

		void DestroyLists()
		{
			// Destroy is deferred to the end of the frame, so the loop can walk the children it is
			// removing; the old rows linger until then.
			foreach (Transform child in ScrollRect.content.transform)
			{
				Destroy(child.gameObject);
			}
		}

		public void BuildLists()
		{
			DestroyLists();

			int i = 0;
			// Rows follow AllIncense order and skip locked entries.
			foreach (CampingIncense incense in RestingManager.Instance.AllIncense.Where(d => d.Unlocked == true))
			{
				var item = GameObject.Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<CampingIncenseListItem>();
				item.Screen = this;
				item.SetIncense(incense);
				// Incense already in Screen.IncenseSelected starts with a check mark.
				item.SetIsSelected(Screen.IncenseSelected.Contains(incense));
				// Even positions get the background: with four rows, the first and third are
				// shaded.
				item.SetBGVisibility(i % 2 == 0);
				i++;
			}

			if (TioInputManager.UsingController)
			{
				// An initial list selection is set only when a controller is in use.
				ScrollRect.SetCurSelection();
			}
		}

		protected override void OnDisable()
		{
			// Rows are removed on every disable, so BuildLists must run again after the popup is
			// re-enabled.
			DestroyLists();
			base.OnDisable();
		}

		private bool HandleInput (TioInputAction action, float inputValue)
		{
			// The scroll rect gets the first chance, and the switch only sees actions it left
			// unconsumed.
			bool result = ScrollRect.HandleInput(action, inputValue);

			if (result == false)
			{
				// PREV_TAB and NEXT_TAB have no case, so they return false unless the scroll rect
				// handled them.
				switch (action)
				{
					case TioInputAction.CONFIRM:
						// A nonzero CONFIRM is consumed with no further action here.
						if (inputValue != 0)
						{
							result = true;
						}
						break;
					case TioInputAction.MOVE_VERT:
						result = true;
						break;
					case TioInputAction.CANCEL:
						// Only a nonzero CANCEL closes the popup through the screen.
						if (inputValue != 0)
						{
							OnCloseSelected();
							result = true;
						}
						break;
				}
			}

			return result;
		}
	}
