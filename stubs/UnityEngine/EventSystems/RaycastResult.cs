// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult (no engine here: no raycasters; the host fills it or it stays empty).
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
		// Unity keeps the raycaster here, whose camera is the event camera; with no raycasters the camera is kept itself.
		public Camera module;
	}
}
