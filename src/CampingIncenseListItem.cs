/*
 * One row in the incense selection popup shows an incense's name and time cost. It passes a select
 * back to the popup through Screen.SelectIncense and refreshes the popup's detail pane when
 * highlighted. The popup sets Screen, then SetIncense must run before SetIsSelected, because both
 * read Incense.
 */
using TMPro;
using UnityEngine;
using I2.Loc;

public class CampingIncenseListItem : GridListItem
{
	private CampingIncense Incense;

	[SerializeField]
	TextMeshProUGUI Name = null;

	[SerializeField]
	TextMeshProUGUI Cost = null;

	[SerializeField]
	GameObject BG = null;

	public CampingIncenseSelectionPop Screen;

	public void SetBGVisibility(bool active)
	{
		BG.SetActive(active);
	}

	public void SetIncense(CampingIncense incense)
	{
		Incense = incense;
		Name.SetText(Incense.Name);
		Cost.SetText(Incense.TimeCost.ToString());
	}

	public override void OnSelect()
	{
		base.OnSelect();
		Screen.SelectIncense(this, Incense);
	}

	public void SetIsSelected(bool isSelected)
	{
		if (isSelected)
		{
			Name.SetText(Incense.Name + " " + Utility.CheckMarkIcon);
		}
		else
		{
			Name.SetText(Incense.Name);
		}
	}

	public override void SetHighlight(bool visible, bool updateFocusPos)
	{
		base.SetHighlight(visible, updateFocusPos);
		if (visible && Screen != null)
		{
			Screen.SetIncense(Incense);
		}
	}
}
