/*
 * Item categories; Necklace jumps to 9, so Ring, OffHand, Accessory and Head take 10 to 13.
 */
using UnityEngine;

public enum ItemType
{
	None,
	Weapon,
	Consumable,
	Quest,
	Armor,
	Necklace = 9,
	Ring,
	OffHand,
	Accessory,
	Head
}
