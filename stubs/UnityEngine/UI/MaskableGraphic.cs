// Stand-in for Unity's UnityEngine.UI.MaskableGraphic (no engine here: nothing is drawn or masked).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
