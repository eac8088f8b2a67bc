// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (no engine here).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set
			{
				// Without an event system this stub ignores the selection; Unity's throws.
				if (m_EventSystem != null)
					m_EventSystem.SetSelectedGameObject(value, this);
			}
		}
	}
}
