/*
 * Holds one house's static definition: names, description, city, religion, banner, colours and
 * palette.
 */
using UnityEngine;

public class SimHouseData
{
	public string HouseName;

	public string Description;

	public string DefaultCity;

	public string Religion;

	public string Banner;

	public bool ForcesReligionOnOwnPeople;

	public string CodexEntry;

	public int[] Colors;

	public Texture2D Palette;
}
