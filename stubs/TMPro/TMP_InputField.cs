// Stand-in for TextMeshPro's TMPro.TMP_InputField (no engine here: no typing; text set by code fires onValueChanged, a submit fires onSubmit).
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable, ISubmitHandler
	{
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		public class SubmitEvent : UnityEvent<string>
		{
		}

		private string m_Text = string.Empty;

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onSubmit = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? string.Empty;
				if (m_Text == newText)
					return;
				m_Text = newText;
				onValueChanged.Invoke(m_Text);
			}
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			onSubmit.Invoke(m_Text);
		}
	}
}
