using System;
using System.Linq;
using UnityEngine;

public static partial class GameHost
{
	static void CodexParts(string where)
	{
		// A screen-space canvas is the screen's size (TioInputManager scales the pointer into the canvas's units by it).
		if (where == "WorldMap" || where == "Dungeon") ((RectTransform)Obj("Canvas").transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		if (where != "Prefabs") return;
		// The codex screen that CodexDatabase.ShowCodex puts up, its search field calling OnSearchFieldTextChange; the topics and
		// the dates of the entry in columns on the left, the topic and its text on the right.
		var codex = Prefab("Prefabs/UI/Codex/Codex.prefab", "prefabs", null, typeof(CodexManager)).GetComponent<CodexManager>();
		codex.SearchFieldText = Obj("Codex/SearchFieldText", null, typeof(TMPro.TMP_InputField)).GetComponent<TMPro.TMP_InputField>();
		codex.SearchFieldText.onValueChanged.AddPersistentListener(codex, "OnSearchFieldTextChange");
		foreach (var (text, x, y, width, height) in new[] { ("SearchResultsText", -700, 0, 400, 900), ("EntryYearText", -250, 0, 400, 900),
			("TopicText", 400, 400, 1000, 60), ("EntryText", 400, -50, 1000, 800) })
		{
			var rect = Obj("Codex/" + text, null, typeof(TMPro.TextMeshProUGUI)).GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(x, y);
			rect.sizeDelta = new Vector2(width, height);
		}
		// The party selection inside the screen before a dungeon, shown by its Embark.
		Obj("PrepareForDungeonScreen/PartySelectScreen", null, typeof(NewMissionPartySelectScreen)).SetActive(false);
		Obj("PrepareForDungeonScreen/PartySelectScreen/TopHint", null, typeof(UiHintObject), typeof(UnityEngine.UI.LayoutElement));
		Obj("PrepareForDungeonScreen/PartySelectScreen/TopHint/Icon", null, typeof(UnityEngine.UI.Image));
		Obj("PrepareForDungeonScreen/PartySelectScreen/TopHint/Text", null, typeof(TMPro.TextMeshProUGUI));
	}

	/// <summary>Clicks (or only points at) a shown link, a text's &lt;link&gt; by its text ("Stenholm"): the pointer goes onto the
	/// link's first character where the text's layout puts it, a frame passes (the input manager reads the pointer), then the
	/// click goes to the text as Click sends it.</summary>
	public static bool ClickLink(string shown, bool press = true)
	{
		foreach (var text in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => t.isActiveAndEnabled))
			foreach (var link in text.textInfo.linkInfo.Where(l => l.GetLinkText() == shown))
			{
				var character = text.textInfo.characterInfo[link.linkTextfirstCharacterIndex];
				Vector3 point = text.transform.TransformPoint((character.bottomLeft + character.topRight) / 2f);
				Click(text.gameObject, false);
				Input.SetMousePosition(point);
				PlayerLoop.RunFrame();
				if (press) Press(text.gameObject);
				return true;
			}
		return false;
	}
}
