/// <summary>
/// TIOQuest holds string-keyed nodes in a dictionary created empty; TIOQuestNode declares no
/// members.
/// </summary>
public class TIOQuestNode {
}

public class TIOQuest {
	public System.Collections.Generic.Dictionary<string, TIOQuestNode> QuestNodes = new System.Collections.Generic.Dictionary<string, TIOQuestNode>();
}
