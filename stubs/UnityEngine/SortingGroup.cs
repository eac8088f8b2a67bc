// Stand-in for Unity's UnityEngine.Rendering namespace (src only imports it; SortingGroup is its sorting holder).
namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		public int sortingOrder { get; set; }
	}
}
