/*
 * Models a faction as one liege house plus a list of vassal houses, and runs its politics.
 * UpdateLogic prunes seatless vassals and picks vassals hostile enough to rebel. It then scores
 * one of them as leader and, if the rebels are strong enough, stores them in HousesPreparedToRebel
 * and registers a deposition plot. BeginRebellion later turns that stored list into a new faction
 * and applies oathbreaker and traitor opinions. Membership changes go through AddVassal,
 * RemoveVassal, SetVassals and OnVassalExit, which keep law-based opinions toward the liege in
 * step. Opinions are read and written through the shared SimHouseDataManager.HouseRep table,
 * indexed first by one house's id and then another's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SimFaction
{
	/// <summary>
	/// _Liege is read directly by RemoveLiegeVassalOpinions, so the setter must strip opinions
	/// before it replaces this field.
	/// </summary>
	protected SimRulingHouse _Liege;

	private List<SimRulingHouse> _Vassals = new List<SimRulingHouse>();

	/// <summary>
	/// UpdateLogic fills this when it creates a rebellion plot, and BeginRebellion empties it;
	/// while it is non-empty, UpdateLogic refuses to start a second plot.
	/// </summary>
	public List<SimRulingHouse> HousesPreparedToRebel = new List<SimRulingHouse>();

	public SimRulingHouse Liege
	{
		get
		{
			return _Liege;
		}
		set
		{
			// Strips the old liege's law opinions from every vassal while _Liege still names the
			// old house, then takes the incoming house out of this vassal list.
			if (_Liege != null)
			{
				foreach (SimRulingHouse vassal in Vassals)
				{
					RemoveLiegeVassalOpinions(vassal);
				}
				RemoveVassal(value);
			}
			// If the new liege is a vassal in another faction, it is removed from there so it is
			// not listed in two factions; a house already leading a faction only logs an error and
			// is still assigned.
			if (value.Faction != null)
			{
				if (!value.IsFactionLeader)
				{
					if (value.Faction.Vassals.Contains(value))
					{
						value.Faction.RemoveVassal(value);
					}
				}
				else
				{
					Debug.LogError("Tried to add a house as the leader of 2 factions. This might be possible but im not sure so if I see this error I'll figure it out and we might need to implement it");
				}
			}
			_Liege = value;
		}
	}

	public IList<SimRulingHouse> Vassals
	{
		get
		{
			return _Vassals;
		}
	}

	/// <summary>
	/// Every house in the list is removed from its current faction and given this liege's vassal
	/// taxes, levies and faith effects, so each must already have a non-null Faction. The list
	/// object itself then becomes the vassal list, so later changes the caller makes to it show up
	/// here.
	/// </summary>
	public void SetVassals(List<SimRulingHouse> vassals)
	{
		for (int i = 0; i < vassals.Count; i++)
		{
			if (vassals[i].IsFactionLeader)
			{
				Debug.LogError("We just tried to set a liege of another faction as the vassal of another! This CANNOT happen! Fix immmediately cause everything is fucked going forward");
			}
			else
			{
				vassals[i].Faction.RemoveVassal(vassals[i]);
			}
			vassals[i].OnVassalTaxesChanged(Liege.Laws.VassalTaxes, Liege);
			vassals[i].OnVassalLeviesChanged(Liege.Laws.VassalLevies, Liege);
			vassals[i].OnRulersFaithChanged();
		}
		_Vassals = vassals;
	}

	public void UpdateLogic()
	{
		// Walks backward so RemoveAt does not skip the element that shifts into the freed index.
		for (int num = _Vassals.Count - 1; num >= 0; num--)
		{
			if (_Vassals[num].Seat == null)
			{
				_Vassals.RemoveAt(num);
			}
		}
		// Pruning still runs while the liege's AI is frozen; only rebellion planning is skipped.
		if (Liege.IsAnyAiLogicFrozen())
		{
			return;
		}
		List<SimRulingHouse> list = new List<SimRulingHouse>();
		SimPlotData simPlotData = DynamicDataManager.Instance.SimPlots[SimPlotCategory.REBELLION_TO_DEPOSE];
		// Once the number of active depose plots reaches NumAllowedAtOnce, no candidates are
		// gathered, so list stays empty and the method returns.
		if (DynamicDataManager.Instance.ActivePlots[SimPlotCategory.REBELLION_TO_DEPOSE].Count < simPlotData.NumAllowedAtOnce)
		{
			for (int i = 0; i < Vassals.Count; i++)
			{
				SimRulingHouse vassal = Vassals[i];
				bool flag = vassal.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous);
				// A vassal at war, in a plot or frozen is skipped; the others are still checked.
				if (vassal.AreWeInAWar() || vassal.AreWeInvolvedInPlot() || vassal.IsAnyAiLogicFrozen())
				{
					continue;
				}
				if (vassal.CanWeGoToWarWithHouse(Liege, false))
				{
					bool flag2 = vassal.CheckIfPlotTypeAllowed(SimPlotCategory.REBELLION_TO_DEPOSE, false);
					if (flag2 && vassal.IsAnyAiLogicFrozen())
					{
						flag2 = false;
					}
					// A treacherous ruler tolerates a higher opinion: with RequiredTargetOpinion
					// at -50, such a vassal qualifies at -30, since -30 <= -50 + 25.
					float num2 = (flag ? 25 : 0);
					if (flag2 && SimHouseDataManager.Instance.HouseRep[vassal.UNIQUE_ID][Liege.UNIQUE_ID].Rep <= simPlotData.RequiredTargetOpinion + num2)
					{
						list.Add(vassal);
					}
				}
			}
		}
		if (list.Count <= 0)
		{
			return;
		}
		float num3 = 0f;
		SimRulingHouse simRulingHouse = null;
		// loyalStrength is the loyal side: the liege plus every vassal that did not qualify.
		// rebelStrength is the summed strength of the rebels.
		float loyalStrength = Liege.GetMilitaryStrength(false);
		float rebelStrength = 0f;
		for (int j = 0; j < Vassals.Count; j++)
		{
			if (list.Contains(Vassals[j]))
			{
				float militaryStrength = Vassals[j].GetMilitaryStrength(false);
				rebelStrength += militaryStrength;
				// Tracks the strongest rebel; >= lets a later vassal win a tie.
				if (militaryStrength >= num3)
				{
					num3 = militaryStrength;
					simRulingHouse = Vassals[j];
				}
			}
			else
			{
				loyalStrength += Vassals[j].GetMilitaryStrength(false);
			}
		}
		// Each candidate gets a score of 10 per holding plus trait bonuses and penalties. With 3
		// holdings, Prodigy and Tyrant, the score is 30 + 30 - 30 = 30.
		int num6 = -1;
		float num7 = -100000f;
		List<float> list2 = new List<float>();
		for (int k = 0; k < list.Count; k++)
		{
			list2.Add(list[k].Holdings.Count * 10);
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Prodigy))
			{
				list2[k] += 30f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Charismatic))
			{
				list2[k] += 20f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Honorable))
			{
				list2[k] += 20f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.BattlefieldLeader))
			{
				list2[k] += 10f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Strategist))
			{
				list2[k] += 10f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant))
			{
				list2[k] += 10f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Tyrant))
			{
				list2[k] -= 30f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Insane))
			{
				list2[k] -= 20f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Repulsive))
			{
				list2[k] -= 20f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous))
			{
				list2[k] -= 20f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.SelfPreserving))
			{
				list2[k] -= 10f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.TacticallyInept))
			{
				list2[k] -= 10f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly))
			{
				list2[k] -= 10f;
			}
			if (list[k].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist))
			{
				list2[k] -= 10f;
			}
			// num8 sums this candidate's HouseRep entries toward the other candidates. The highest
			// sum gets +20 below, and a later candidate wins a tie. With one candidate the sum is
			// 0, which beats -100000, so num6 is always set.
			float num8 = 0f;
			for (int l = 0; l < list.Count; l++)
			{
				if (k != l)
				{
					num8 += SimHouseDataManager.Instance.HouseRep[list[k].UNIQUE_ID][list[l].UNIQUE_ID].Rep;
				}
			}
			if (num8 >= num7)
			{
				num7 = num8;
				num6 = k;
			}
		}
		list2[num6] += 20f;
		// The strongest rebel also gets +20, so one house can receive both bonuses.
		if (simRulingHouse != null)
		{
			list2[list.IndexOf(simRulingHouse)] += 20f;
		}
		int num9 = 0;
		float num10 = list2[0];
		// Picks the highest score; the strict > keeps the earliest candidate on ties.
		for (int m = 1; m < list2.Count; m++)
		{
			if (list2[m] > num10)
			{
				num10 = list2[m];
				num9 = m;
			}
		}
		SimRulingHouse rebelLeader = list[num9];
		bool flag3 = rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Ambitious) || rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Greedy);
		bool flag4 = rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Rash) || rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant);
		bool flag5 = rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Cautious) || rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.SelfPreserving);
		bool flag6 = rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Content) || rebelLeader.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist);
		// The leader's temperament sets what share of loyal strength the rebels must match, 0.9 by
		// default. The checks run in order, so Content or Pacifist overrides every other
		// temperament.
		float strengthMultiplier = 0.9f;
		if (flag6)
		{
			strengthMultiplier = 1.5f;
		}
		else if (flag5)
		{
			strengthMultiplier = 1.2f;
		}
		else if (flag4)
		{
			strengthMultiplier = 0.8f;
		}
		else if (flag3)
		{
			strengthMultiplier = 0.7f;
		}
		// Example: loyal strength 1000, rebels 800. An Ambitious leader needs 700 and plots; a
		// Content leader needs 1500 and does not.
		if (rebelStrength >= loyalStrength * strengthMultiplier)
		{
			if (HousesPreparedToRebel.Count > 0)
			{
				Debug.LogError("Something bad happened. Trying to start 2 rebellions in the same faction");
				return;
			}
			// The candidate list is kept so that BeginRebellion hands these same houses to the new
			// faction.
			HousesPreparedToRebel = list;
			SimPlot plot = new SimPlot(rebelLeader, Liege, SimPlotCategory.REBELLION_TO_DEPOSE);
			DynamicDataManager.Instance.ActivePlots[SimPlotCategory.REBELLION_TO_DEPOSE].Add(plot);
		}
	}

	/// <summary>
	/// Expects HousesPreparedToRebel to hold the houses chosen by UpdateLogic. The new faction is
	/// created first so that rebelLeader.Faction.AllHouses lists the rebel side, which then
	/// excludes rebels from the oathbreaker opinions.
	/// </summary>
	public void BeginRebellion(SimRulingHouse rebelLeader)
	{
		SimHouseDataManager.Instance.CreateFaction(rebelLeader, HousesPreparedToRebel);
		List<SimRulingHouse> allHouses = rebelLeader.Faction.AllHouses;
		for (int num = _Vassals.Count - 1; num >= 0; num--)
		{
			if (HousesPreparedToRebel.Contains(_Vassals[num]))
			{
				_Vassals.RemoveAt(num);
			}
		}
		// Removes the leader too, whether or not it was in the prepared list.
		_Vassals.Remove(rebelLeader);
		Kingdom kingdom = rebelLeader.Seat.kingdom;
		// Every county ruler in the leader's kingdom and its neighbours who is not on the rebel
		// side gains an Oathbreaker opinion of each rebel house; a ruler of several counties is
		// processed once per county.
		for (int i = 0; i < kingdom.counties.Count; i++)
		{
			if (!allHouses.Contains(kingdom.counties[i].Ruler))
			{
				for (int j = 0; j < allHouses.Count; j++)
				{
					SimHouseDataManager.Instance.HouseRep[kingdom.counties[i].Ruler.UNIQUE_ID][allHouses[j].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Oathbreaker);
				}
			}
		}
		for (int k = 0; k < kingdom.Neighbors.Count; k++)
		{
			for (int l = 0; l < kingdom.Neighbors[k].counties.Count; l++)
			{
				if (!allHouses.Contains(kingdom.Neighbors[k].counties[l].Ruler))
				{
					for (int m = 0; m < allHouses.Count; m++)
					{
						SimHouseDataManager.Instance.HouseRep[kingdom.Neighbors[k].counties[l].Ruler.UNIQUE_ID][allHouses[m].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Oathbreaker);
					}
				}
			}
		}
		// The old liege gets a Traitor opinion of every rebel house, the new leader included.
		for (int n = 0; n < allHouses.Count; n++)
		{
			SimHouseDataManager.Instance.HouseRep[Liege.UNIQUE_ID][allHouses[n].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Traitor);
		}
		// Emptying the list lets UpdateLogic plan another rebellion later.
		HousesPreparedToRebel = new List<SimRulingHouse>();
	}

	/// <summary>
	/// Sets the house's Faction before applying this liege's taxes, levies and faith effects, then
	/// refreshes kingdom size opinions for the liege and appends the house.
	/// </summary>
	public void AddVassal(SimRulingHouse vassal)
	{
		vassal.Faction = this;
		vassal.OnVassalTaxesChanged(Liege.Laws.VassalTaxes, Liege);
		vassal.OnVassalLeviesChanged(Liege.Laws.VassalLevies, Liege);
		vassal.OnRulersFaithChanged();
		SimHouseDataManager.Instance.UpdateKingdomSizeOpinions(Liege);
		_Vassals.Add(vassal);
	}

	public void MergeIntoFaction(SimFaction faction)
	{
		// Merging into itself would add to _Vassals while looping over it by count, so the loop
		// would never end.
		if (this == faction)
		{
			Debug.LogError("Tried to merge a faction into itself! Infinite loop! Don't do that!");
			return;
		}
		for (int i = 0; i < _Vassals.Count; i++)
		{
			faction.AddVassal(_Vassals[i]);
		}
		// The old liege joins only if it still has a seat, and the faction is then removed from
		// the manager.
		if (Liege.Seat != null)
		{
			faction.AddVassal(Liege);
		}
		SimHouseDataManager.Instance.RemoveFaction(this);
	}

	public void PunishVassalFromPlot(SimRulingHouse house, SimPlotData plot)
	{
		TypeOfPunishment punishment = TypeOfPunishment.NONE;
		// rep is the liege's entry for the offender; higher values get milder punishments, checked
		// from the mildest threshold down.
		SimHouseReputationData simHouseReputationData = SimHouseDataManager.Instance.HouseRep[Liege.UNIQUE_ID][house.UNIQUE_ID];
		float rep = simHouseReputationData.Rep;
		RealmSimVarData data = RealmSimManager.Instance.Variables.Data;
		int holdingsToTake = 0;
		switch (plot.Category)
		{
		case SimPlotCategory.STEAL:
			Liege.Seat.Wealth.AddResource(data.FeeFromFailedPlotToSteal);
			// For theft, opinion at or above the no-punishment threshold leaves punishment at
			// NONE, so only the fee is collected.
			if (!(rep >= (float)data.PlotToStealNoPunishmentOpinion))
			{
				if (rep >= (float)data.PlotToStealBanishmentOpinion)
				{
					punishment = TypeOfPunishment.BANISHMENT;
					SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.BanishedMyKin);
				}
				else if (rep >= (float)data.PlotToStealImprisonmentOpinion)
				{
					punishment = TypeOfPunishment.IMPRISONMENT;
					SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ImprisonedMyKin);
				}
				else
				{
					punishment = TypeOfPunishment.EXECUTED;
					SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ExecutedMyKin);
				}
			}
			break;
		case SimPlotCategory.KIDNAP:
			// holdingsToTake is how many holdings are taken: none for theft, one for kidnapping,
			// and 999 for murder, which in effect takes every holding.
			holdingsToTake = 1;
			Liege.Seat.Wealth.AddResource(data.FeeFromFailedPlotToKidnap);
			if (rep >= (float)data.PlotToKidnapBanishmentOpinion)
			{
				punishment = TypeOfPunishment.BANISHMENT;
				SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.BanishedMyKin);
			}
			else if (rep >= (float)data.PlotToKidnapImprisonmentOpinion)
			{
				punishment = TypeOfPunishment.IMPRISONMENT;
				SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ImprisonedMyKin);
			}
			else
			{
				punishment = TypeOfPunishment.EXECUTED;
				SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ExecutedMyKin);
			}
			break;
		case SimPlotCategory.MURDER:
			holdingsToTake = 999;
			Liege.Seat.Wealth.AddResource(data.FeeFromFailedPlotToKidnap);
			if (rep >= (float)data.PlotToMurderBanishmentOpinion)
			{
				punishment = TypeOfPunishment.BANISHMENT;
				SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.BanishedMyKin);
			}
			else if (rep >= (float)data.PlotToMurderImprisonmentOpinion)
			{
				punishment = TypeOfPunishment.IMPRISONMENT;
				SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ImprisonedMyKin);
			}
			else
			{
				punishment = TypeOfPunishment.EXECUTED;
				SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ExecutedMyKin);
			}
			break;
		}
		// Holding 0 is moved each time until the count is used up or the house has none left; with
		// 999 to take and 4 holdings, four are moved and the loop breaks.
		int holdingsTaken = 0;
		while (holdingsToTake-- > 0)
		{
			if (house.Holdings.Count == 0)
			{
				break;
			}
			house.Holdings[0].Ruler = Liege;
			Liege.AddHolding(house.Holdings[0]);
			house.RemoveHolding(0);
			holdingsTaken++;
		}
		// RevokedMyHolding is added once, however many holdings were taken.
		if (holdingsTaken > 0)
		{
			SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.RevokedMyHolding);
		}
		// Banishment and imprisonment both end the ruler through KillCharacter with natural
		// causes; only execution records EXECUTION.
		switch (punishment)
		{
		case TypeOfPunishment.BANISHMENT:
			house.PersonInCharge.KillCharacter(CauseOfDeath.NATURAL_CAUSES);
			break;
		case TypeOfPunishment.IMPRISONMENT:
			house.PersonInCharge.KillCharacter(CauseOfDeath.NATURAL_CAUSES);
			break;
		case TypeOfPunishment.EXECUTED:
			house.PersonInCharge.KillCharacter(CauseOfDeath.EXECUTION);
			break;
		}
	}

	/// <summary>
	/// Strips law opinions before removing the list entry; for a house not in the list, the
	/// opinions are still stripped.
	/// </summary>
	public void RemoveVassal(SimRulingHouse h)
	{
		RemoveLiegeVassalOpinions(h);
		Vassals.Remove(h);
	}

	/// <summary>
	/// Strips the law- and state-based opinion modifiers the house holds toward the current liege,
	/// so _Liege must be non-null.
	/// </summary>
	private void RemoveLiegeVassalOpinions(SimRulingHouse h)
	{
		SimHouseDataManager.Instance.HouseRep[h.UNIQUE_ID][_Liege.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.KingdomAtPeace, OpinionModifierEnum.KingdomAtWar, OpinionModifierEnum.CivilianTaxesLow, OpinionModifierEnum.CivilianTaxesMedium, OpinionModifierEnum.VassalTaxesHigh, OpinionModifierEnum.OfficialReligionIsMine, OpinionModifierEnum.OfficialReligionIsNotMine, OpinionModifierEnum.MyReligionIsEnforced, OpinionModifierEnum.MyReligionIsNotEnforced, OpinionModifierEnum.AnotherReligionIsEnforced, OpinionModifierEnum.EmbargoRuiningMyTrade, OpinionModifierEnum.SuccessionLawAppointed, OpinionModifierEnum.SuccessionLawDynastic, OpinionModifierEnum.SuccessionLawElective);
	}

	/// <summary>
	/// Builds a new list on each call, with vassals in order and the liege last, so changing the
	/// result does not change the faction.
	/// </summary>
	public List<SimRulingHouse> AllHouses
	{
		get
		{
			return new List<SimRulingHouse>(Vassals)
			{
				_Liege
			};
		}
	}

	public bool CheckForHouse(SimRulingHouse house)
	{
		return Liege == house || Vassals.Contains(house);
	}

	public List<SimRulingHouse> FindTradePartners()
	{
		return AllHouses;
	}

	/// <summary>
	/// Treats the exiting house as keeping its seat.
	/// </summary>
	public void OnVassalExit(SimRulingHouse vassal)
	{
		OnVassalExit(vassal, true);
	}

	/// <summary>
	/// The liege's cities come first, then each vassal's in list order.
	/// </summary>
	public List<CityDetails> GetCitiesInFaction()
	{
		List<CityDetails> list = new List<CityDetails>();
		list.AddRange(Liege.GetCities());
		for (int i = 0; i < Vassals.Count; i++)
		{
			list.AddRange(Vassals[i].GetCities());
		}
		return list;
	}

	/// <summary>
	/// A house leaving without a seat has its seat cleared and skips the log, the cascade and the
	/// ally search.
	/// </summary>
	public void OnVassalExit(SimRulingHouse vassal, bool houseHasSeat)
	{
		RemoveVassal(vassal);
		if (!houseHasSeat)
		{
			vassal.SetSeat(null);
			return;
		}
		RealmSimManager.Instance.AddLogText(vassal.HouseName + " (and Holdings) have left the " + Liege.Seat.kingdom);
		// When a vassal leaves within the liege's own kingdom, the vassals there still in this
		// faction who are at least FRIENDLY with it leave too. Each leaves the faction before its
		// own friends are gathered, so the cascade ends.
		if (vassal.Seat.kingdom == Liege.Seat.kingdom)
		{
			List<SimRulingHouse> list = new List<SimRulingHouse>();
			for (int i = 0; i < vassal.Seat.kingdom.counties.Count; i++)
			{
				if (!list.Contains(vassal.Seat.kingdom.counties[i].Ruler) && Vassals.Contains(vassal.Seat.kingdom.counties[i].Ruler))
				{
					list.Add(vassal.Seat.kingdom.counties[i].Ruler);
				}
			}
			for (int j = 0; j < list.Count; j++)
			{
				if (SimHouseDataManager.Instance.HouseRep[list[j].UNIQUE_ID][vassal.UNIQUE_ID].GetRelationshipStatus() >= HouseRelationship.FRIENDLY)
				{
					OnVassalExit(list[j]);
				}
			}
		}
		// After the cascade, the exiting house looks for allies to form a new faction.
		SimHouseDataManager.Instance.SearchForPotentialAlliesAndFormFaction(vassal);
	}
}
