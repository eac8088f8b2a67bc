// Stand-in for the Complete Control input plug-in's hInput: named actions read from UnityEngine.Input through hManager's key map.
using UnityEngine;

namespace HardShellStudios.CompleteControl
{
	public static class hInput
	{
		/// <summary>True while a key of the action is held.</summary>
		public static bool GetButton(string name)
		{
			hInputDetails details = hManager.Active().GetDetails(name);
			return details.Positive.Held() || details.Negative.Held();
		}

		/// <summary>True on the frame a key of the action goes down.</summary>
		public static bool GetButtonDown(string name)
		{
			hInputDetails details = hManager.Active().GetDetails(name);
			return details.Positive.Down() || details.Negative.Down();
		}

		/// <summary>-1..1: the positive keys give 1, the negative keys -1, both or none 0.</summary>
		public static float GetAxis(string name)
		{
			return hManager.Active().GetDetails(name).Value();
		}

		/// <summary>
		/// With justThisFrame set, the axis value only on the frame it leaves zero (0 on the frames
		/// after, while it is held), measured against the value hManager kept at the end of the last frame.
		/// </summary>
		public static float GetAxis(string name, bool justThisFrame)
		{
			float value = GetAxis(name);
			if (justThisFrame && hManager.Active().LastFrameValue(name) != 0f)
			{
				return 0f;
			}
			return value;
		}

		public static hInputDetails GetInputDetails(string name)
		{
			return hManager.Active().GetDetails(name);
		}

		/// <summary>The readable name of the action's primary positive key, e.g. "1" or "Z".</summary>
		public static string GetPrimaryKeyName(string name)
		{
			KeyCode key = hManager.Active().GetDetails(name).Positive.Primary;
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
			{
				return (key - KeyCode.Alpha0).ToString();
			}
			return key.ToString();
		}
	}
}
