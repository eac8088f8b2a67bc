// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (no engine here; the host fills it for a click).
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			button = InputButton.Left;
		}

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 scrollDelta { get; set; }

		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }

		public Camera enterEventCamera
		{
			get { return pointerCurrentRaycast.module; }
		}

		public Camera pressEventCamera
		{
			get { return pointerPressRaycast.module; }
		}
	}
}
