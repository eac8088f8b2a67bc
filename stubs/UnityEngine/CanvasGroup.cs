// Stand-in for Unity's UnityEngine.CanvasGroup (no engine here: a holder of the group's alpha and input settings, which Selectable reads).
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}
}
