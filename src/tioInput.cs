/*
 * Names input actions as string constants whose values equal their own names, and fills a shared
 * static dictionary with readable labels for some of them. The constants act as the dictionary
 * keys, so callers look up a label by passing a constant such as tioInput.SPEED_UP. The static
 * constructor fills the dictionary before any static member is first read.
 */
using UnityEngine;
using System.Collections.Generic;

public class tioInput {

	/// <summary>
	/// These fields are static but not readonly, so reassigning one changes it for every reader,
	/// while keys already stored in Descriptions keep their old value.
	/// </summary>
	public static string CAMERA_LEFT = "CAMERA_LEFT";
	public static string CAMERA_RIGHT = "CAMERA_RIGHT";
	public static string CAMERA_UP = "CAMERA_UP";
	public static string CAMERA_DOWN = "CAMERA_DOWN";
	public static string AIM_ROTATE = "AIM_ROTATE";
	public static string HOTKEY_0 = "HOTKEY_0";
	public static string HOTKEY_1 = "HOTKEY_1";
	public static string HOTKEY_2 = "HOTKEY_2";
	public static string HOTKEY_3 = "HOTKEY_3";
	public static string HOTKEY_4 = "HOTKEY_4";
	public static string HOTKEY_5 = "HOTKEY_5";
	public static string HOTKEY_6 = "HOTKEY_6";
	public static string HOTKEY_7 = "HOTKEY_7";
	public static string HOTKEY_8 = "HOTKEY_8";
	public static string HOTKEY_9 = "HOTKEY_9";
	public static string HOTKEY_10 = "HOTKEY_10";
	public static string HOTKEY_11 = "HOTKEY_11";
	public static string HOTKEY_12 = "HOTKEY_12";
	public static string HOTKEY_13 = "HOTKEY_13";
	public static string SPEED_UP = "SPEED_UP";
	public static string SHOW_CODEX = "SHOW_CODEX";
	public static string ZOOM_MAP = "ZOOM_MAP";

	public static string JOY_CAMERA_X = "JOY_CAMERA_X";
	public static string JOY_CAMERA_Y = "JOY_CAMERA_Y";
	public static string CAMERA_HORIZ = "CAMERA_HORIZ";
	public static string CAMERA_VERT = "CAMERA_VERT";
	public static string MOVE_HORIZ = "MOVE_HORIZ";
	public static string MOVE_VERT = "MOVE_VERT";
	public static string CONFIRM = "CONFIRM";
	public static string CANCEL = "CANCEL";
	public static string AUGMENT_BUTTON = "AUGMENT_BUTTON";

	public static string HORIZ = "HORIZ";
	public static string VERT = "VERT";
	public static string ALT_ACTION = "ALT_ACTION";
	public static string L1_ACTION = "L1_ACTION";
	public static string R1_ACTION = "R1_ACTION";
	public static string L2_ACTION = "L2_ACTION";
	public static string R2_ACTION = "R2_ACTION";
	public static string TRIANGLE_ACTION = "TRIANGLE_ACTION";

    /// <summary>
    /// Public and mutable, so any caller can add or overwrite labels after the static constructor
    /// has run.
    /// </summary>
    public static Dictionary<string,string> Descriptions = new Dictionary<string,string>();

	/// <summary>
	/// Static field initializers run before this body, so every constant used as a key here is
	/// already assigned.
	/// </summary>
	static tioInput()
	{
		Descriptions[CAMERA_LEFT] = "Move Left";
		Descriptions[CAMERA_RIGHT] = "Move Right";
		Descriptions[CAMERA_UP] = "Move Up";
		Descriptions[CAMERA_DOWN] = "Move Down";
		Descriptions[AIM_ROTATE] = "Change Ability Trajectory";
		Descriptions[CANCEL] = "Cancel";
		Descriptions[HOTKEY_0] = "Hotkey 0";
		Descriptions[HOTKEY_1] = "Hotkey 1";
		Descriptions[HOTKEY_2] = "Hotkey 2";
		Descriptions[HOTKEY_3] = "Hotkey 3";
		Descriptions[HOTKEY_4] = "Hotkey 4";
		Descriptions[HOTKEY_5] = "Hotkey 5";
		Descriptions[HOTKEY_6] = "Hotkey 6";
		Descriptions[HOTKEY_7] = "Hotkey 7";
		Descriptions[HOTKEY_8] = "Hotkey 8";
		Descriptions[HOTKEY_9] = "Hotkey 9";
		Descriptions[SPEED_UP] = "Combat Speed Toggle";

        // Keys not set here, such as HOTKEY_10 to HOTKEY_13, CONFIRM and SHOW_CODEX, have no
        // entry, and reading them through the indexer throws KeyNotFoundException.
        Descriptions[ZOOM_MAP] = "Toggle Zoom Level On Maps";
    }

}
