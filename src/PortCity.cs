/*
 * Keeps a port's destination cities and up to three ships for hire, filled at construction.
 */
using System.Collections.Generic;
using UnityEngine;

public class PortCity
{
	public List<CityDetails> Destinations = new List<CityDetails>();

	public List<ShipsToHire> CurrentShips = new List<ShipsToHire>();

	public PortCity()
	{
		UpdateShipsForHire();
	}
	
	public void UpdateShipsForHire()
	{
		CurrentShips = new List<ShipsToHire>();
		// Three random draws with duplicates skipped, so one to three ships remain.
		for(int i = 0; i < 3; i++)
		{
			ShipsToHire ship = SeaTravelDataManager.Instance.GetRandomBoat();
			if (!CurrentShips.Contains(ship))
			{
				CurrentShips.Add(ship);
			}
		}
	}
}
