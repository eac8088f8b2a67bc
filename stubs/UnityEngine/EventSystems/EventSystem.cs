// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (no engine here: selection and the input module's frame, no raycasts).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		// Enabled event systems; the first is the current one. Destroyed ones are dropped as they are met.
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		[System.NonSerialized] private GameObject m_CurrentSelected;
		[System.NonSerialized] private bool m_SelectionGuard;

		public static EventSystem current
		{
			get
			{
				m_EventSystems.RemoveAll(system => system == null);
				return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		[field: System.NonSerialized] public BaseInputModule currentInputModule { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}

			m_SelectionGuard = true;
			if (selected != m_CurrentSelected)
			{
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
				m_CurrentSelected = selected;
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			}
			m_SelectionGuard = false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		// Each frame the current event system lets the first active input module on its object do its work.
		protected virtual void Update()
		{
			if (current != this)
				return;

			currentInputModule = null;
			foreach (BaseInputModule module in GetComponents<BaseInputModule>())
			{
				if (module.IsActive())
				{
					currentInputModule = module;
					break;
				}
			}

			if (currentInputModule != null)
				currentInputModule.Process();
		}
	}
}
