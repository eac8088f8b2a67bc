/*
 * Button for one of the camp's lookout slots. Selecting it opens a popup listing living party
 * members. Picking one stores that member here, shows their name and reports them through
 * ChooseLookout. Hovering a name highlights only that member's stats panel. Every popup callback
 * first turns off the panels of the whole living party.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

public class CampingLookoutButton : GridListItem, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
	[SerializeField]
	private TextMeshProUGUI Text = null;

	public BaseClass Character;

	public CampingScreen Screen;

	public int Index;

	public override void Awake()
	{
		base.Awake();

		Text.SetText("+Lookout");
	}

	public override void OnSelect()
	{
		base.OnSelect();

		// Removes a member already on lookout from the choices: Lookout0 when this is slot 1 and
		// Lookout0 is set, otherwise Lookout1 when it is set.
		List<BaseClass> list = PartyManager.Instance.GetCurrentAliveParty().ToList();
		if (Index == 1 && Screen.Lookout0 != null)
		{
			list.Remove(Screen.Lookout0);
		}
		else if (Screen.Lookout1 != null)
		{
			list.Remove(Screen.Lookout1);
		}

		GenPop popup = PopupManager.Instance.SpawnGenPop("Select Lookout", "Who should be on lookout duty? (Lookouts won't receive secondary benefits of incense)");
		foreach (BaseClass bc in list)
		{
			// Each button's callbacks capture that iteration's bc. The second callback is the
			// hover handler that calls OnOver on that member's panel.
			popup.AddButton(bc.CharacterInfo.FirstLastName, delegate ()
			{
				foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
				{
					CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
				}

				Character = bc;
				Text.SetText(bc.CharacterInfo.FirstLastName);
				Screen.ChooseLookout(Index, bc);

				popup.Shutdown();
			}, delegate ()
			{
				foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
				{
					CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
				}
				CombatEngineTIO.Instance.GetPlayerStatsUI(bc).OnOver();
			});
		}
		popup.AddButton("Cancel", delegate ()
		{
			foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
			{
				CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
			}
			popup.Shutdown();
		}, delegate ()
		{
			foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
			{
				CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
			}
		});
		popup.Show();
	}
}
