// Stand-in for Unity's UnityEngine.UI.LayoutElement (no engine here: a holder of the size a layout should give its object; -1 means unset).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public virtual float preferredWidth { get; set; } = -1f;
	}
}
