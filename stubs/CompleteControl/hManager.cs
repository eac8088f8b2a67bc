// Stand-in for the Complete Control input plug-in's hManager: the key map of the named actions and the per-frame axis state.
using System.Collections.Generic;
using UnityEngine;

namespace HardShellStudios.CompleteControl
{
	public class hManager
	{
		private static hManager mActive;

		private readonly Dictionary<string, hInputDetails> mMap = new Dictionary<string, hInputDetails>();
		private readonly Dictionary<string, float> mLastFrame = new Dictionary<string, float>();

		public static hManager Active()
		{
			if (mActive == null)
			{
				mActive = new hManager();
			}
			return mActive;
		}

		private hManager()
		{
			// Keyboard first, controller button second; the hotkeys are the combat shortcut keys.
			Key("CAMERA_LEFT", KeyCode.A, KeyCode.LeftArrow);
			Key("CAMERA_RIGHT", KeyCode.D, KeyCode.RightArrow);
			Key("CAMERA_UP", KeyCode.W, KeyCode.UpArrow);
			Key("CAMERA_DOWN", KeyCode.S, KeyCode.DownArrow);
			Key("AIM_ROTATE", KeyCode.F, KeyCode.None);
			KeyCode[] hotkeys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7,
				KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.V, KeyCode.Q, KeyCode.E, KeyCode.T };
			for (int i = 0; i < hotkeys.Length; i++)
			{
				Key("HOTKEY_" + i, hotkeys[i], KeyCode.None);
			}
			Key("SPEED_UP", KeyCode.Space, KeyCode.JoystickButton7);
			Key("SHOW_CODEX", KeyCode.K, KeyCode.JoystickButton6);
			Key("ZOOM_MAP", KeyCode.Tab, KeyCode.JoystickButton9);
			Key("AUGMENT_BUTTON", KeyCode.LeftShift, KeyCode.JoystickButton8);

			// The controller buttons come first where the action shows a controller icon.
			Key("CONFIRM", KeyCode.JoystickButton0, KeyCode.Return);
			Key("CANCEL", KeyCode.JoystickButton1, KeyCode.None);
			Key("ALT_ACTION", KeyCode.JoystickButton2, KeyCode.E);
			Key("TRIANGLE_ACTION", KeyCode.JoystickButton3, KeyCode.None);
			Key("L1_ACTION", KeyCode.JoystickButton4, KeyCode.None);
			Key("R1_ACTION", KeyCode.JoystickButton5, KeyCode.None);

			Axis("HORIZ", AxisCode.Axis6, KeyCode.RightArrow, KeyCode.LeftArrow);
			Axis("VERT", AxisCode.Axis7, KeyCode.DownArrow, KeyCode.UpArrow);
			Axis("MOVE_HORIZ", AxisCode.Axis1, KeyCode.D, KeyCode.A);
			Axis("MOVE_VERT", AxisCode.Axis2, KeyCode.S, KeyCode.W);
			Axis("CAMERA_HORIZ", AxisCode.Axis4, KeyCode.None, KeyCode.None);
			Axis("CAMERA_VERT", AxisCode.Axis5, KeyCode.None, KeyCode.None);
			Axis("L2_ACTION", AxisCode.Axis9, KeyCode.PageUp, KeyCode.None);
			Axis("R2_ACTION", AxisCode.Axis10, KeyCode.PageDown, KeyCode.None);
		}

		internal hInputDetails GetDetails(string name)
		{
			return mMap[name];
		}

		/// <summary>The action's axis value as it was at the end of the last frame.</summary>
		internal float LastFrameValue(string name)
		{
			float value;
			return mLastFrame.TryGetValue(name, out value) ? value : 0f;
		}

		/// <summary>Keeps this frame's axis values, for the next frame's justThisFrame reads.</summary>
		public void LateUpdate()
		{
			foreach (KeyValuePair<string, hInputDetails> entry in mMap)
			{
				mLastFrame[entry.Key] = entry.Value.Value();
			}
		}

		private void Key(string name, KeyCode primary, KeyCode secondary)
		{
			mMap[name] = new hInputDetails(KeyType.KeyPress, 0, new hKeys(primary, secondary), new hKeys(KeyCode.None, KeyCode.None));
		}

		private void Axis(string name, AxisCode axis, KeyCode positive, KeyCode negative)
		{
			mMap[name] = new hInputDetails(KeyType.ControllerAxis, axis, new hKeys(positive, KeyCode.None), new hKeys(negative, KeyCode.None));
		}
	}
}
