// Stand-in for Unity's UnityEngine.UI.Slider (no engine here): a value kept within [minValue, maxValue] that fires onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float m_Value;

		public float minValue = 0f;
		public float maxValue = 1f;

		public SliderEvent onValueChanged = new SliderEvent();

		public virtual float value
		{
			get { return m_Value; }
			set
			{
				float newValue = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value == newValue)
					return;
				m_Value = newValue;
				onValueChanged.Invoke(m_Value);
			}
		}
	}
}
