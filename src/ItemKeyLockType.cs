/*
 * Item lock kinds, plus key item ids where UNLOCKED is -1.
 */
using UnityEngine;

public enum ItemKeyLockType
{
	UNLOCKED,
	BASIC_LOCK,
	UNIQUE_LOCK
}

public enum KEY_ITEM_ID
{
	UNLOCKED = -1,
	SIMPLE_LOCK = 7,
	LOCK1 = 10
}
