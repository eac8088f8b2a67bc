// Stand-in for Unity's UnityEngine.UI.Graphic (no engine here: nothing is drawn; a holder of colour and raycast settings).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_Color = Color.white;
		private bool m_RaycastTarget = true;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// The texture it draws with; a plain graphic has none of its own here.
		public virtual Texture mainTexture
		{
			get { return null; }
		}

		// Sizes the rect to the graphic's own content; a graphic with no content of its own keeps its size.
		public virtual void SetNativeSize()
		{
		}
	}
}
