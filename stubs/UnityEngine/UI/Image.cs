// Stand-in for Unity's UnityEngine.UI.Image (no engine here: a holder of its sprite, sized by the sprite's pixels).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		private Sprite m_Sprite;
		private Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// The sprite shown: the override when one is set, else sprite.
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}

		public virtual float preferredWidth
		{
			get
			{
				Sprite shown = overrideSprite;
				return shown == null ? 0f : shown.rect.width;
			}
		}

		public virtual float preferredHeight
		{
			get
			{
				Sprite shown = overrideSprite;
				return shown == null ? 0f : shown.rect.height;
			}
		}

		public override void SetNativeSize()
		{
			if (overrideSprite == null || rectTransform == null)
				return;
			rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
		}
	}
}
