// Stand-in for Unity's UnityEngine.UI.Mask (no engine here: nothing is drawn, so there is nothing to clip; only enabled is kept).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Mask : UIBehaviour
	{
	}
}
