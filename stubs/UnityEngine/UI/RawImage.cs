// Stand-in for Unity's UnityEngine.UI.RawImage (no engine here: a holder of its texture).
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public override Texture mainTexture
		{
			get { return texture; }
		}

		public override void SetNativeSize()
		{
			if (texture == null || rectTransform == null)
				return;
			rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}
}
