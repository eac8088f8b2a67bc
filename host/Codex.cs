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
		var listener = (SearchFieldListener)Add(codex.gameObject, typeof(SearchFieldListener));
		listener.Field = codex.SearchFieldText;
		listener.Codex = codex;
	}
}

/// <summary>The search field's listener as the codex prefab's inspector holds it: every copy's field calls its own codex.</summary>
public class SearchFieldListener : MonoBehaviour
{
	public TMPro.TMP_InputField Field;
	public CodexManager Codex;

	void Awake()
	{
		Field.onValueChanged.AddListener(text => Codex.OnSearchFieldTextChange());
	}
}
