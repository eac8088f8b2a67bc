// Stand-in for the Complete Control input plug-in's binding types: hInputDetails, its keys, KeyType and AxisCode.
using UnityEngine;

namespace HardShellStudios.CompleteControl
{
	public enum KeyType
	{
		KeyPress,
		ControllerAxis
	}

	/// <summary>Controller axes by number: 1/2 left stick, 4/5 right stick, 6/7 d-pad, 9/10 triggers.</summary>
	public enum AxisCode
	{
		Axis1 = 1,
		Axis2 = 2,
		Axis4 = 4,
		Axis5 = 5,
		Axis6 = 6,
		Axis7 = 7,
		Axis9 = 9,
		Axis10 = 10
	}

	/// <summary>A primary and a secondary key for one direction of an action.</summary>
	public class hKeys
	{
		public KeyCode Primary;
		public KeyCode Secondary;

		internal hKeys(KeyCode primary, KeyCode secondary)
		{
			Primary = primary;
			Secondary = secondary;
		}

		internal bool Held()
		{
			return (Primary != KeyCode.None && Input.GetKey(Primary)) || (Secondary != KeyCode.None && Input.GetKey(Secondary));
		}

		internal bool Down()
		{
			return (Primary != KeyCode.None && Input.GetKeyDown(Primary)) || (Secondary != KeyCode.None && Input.GetKeyDown(Secondary));
		}
	}

	/// <summary>One named action: a key press, or a controller axis that keys drive both ways.</summary>
	public class hInputDetails
	{
		public KeyType Type;
		public AxisCode Axis;
		public hKeys Positive;
		public hKeys Negative;

		internal hInputDetails(KeyType type, AxisCode axis, hKeys positive, hKeys negative)
		{
			Type = type;
			Axis = axis;
			Positive = positive;
			Negative = negative;
		}

		internal float Value()
		{
			return (Positive.Held() ? 1f : 0f) - (Negative.Held() ? 1f : 0f);
		}
	}
}
