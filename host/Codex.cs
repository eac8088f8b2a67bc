using System;
using UnityEngine;

public static partial class GameHost
{
	static void CodexParts(string where)
	{
		if (where != "Prefabs") return;
		// The codex screen that CodexDatabase.ShowCodex puts up, its search field calling OnSearchFieldTextChange.
		var codex = Prefab("Prefabs/UI/Codex/Codex.prefab", "prefabs", null, typeof(CodexManager)).GetComponent<CodexManager>();
		codex.SearchFieldText = Obj("Codex/SearchFieldText", null, typeof(TMPro.TMP_InputField)).GetComponent<TMPro.TMP_InputField>();
		codex.SearchFieldText.onValueChanged.AddPersistentListener(codex, "OnSearchFieldTextChange");
		// The party selection inside the screen before a dungeon, shown by its Embark.
		Obj("PrepareForDungeonScreen/PartySelectScreen", null, typeof(NewMissionPartySelectScreen)).SetActive(false);
		Obj("PrepareForDungeonScreen/PartySelectScreen/TopHint", null, typeof(UiHintObject), typeof(UnityEngine.UI.LayoutElement));
		Obj("PrepareForDungeonScreen/PartySelectScreen/TopHint/Icon", null, typeof(UnityEngine.UI.Image));
		Obj("PrepareForDungeonScreen/PartySelectScreen/TopHint/Text", null, typeof(TMPro.TextMeshProUGUI));
	}
}

