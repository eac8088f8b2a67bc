// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule (no engine here; the event system calls Process each frame).
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		public EventSystem eventSystem
		{
			get { return GetComponent<EventSystem>(); }
		}

		public abstract void Process();
	}
}
