// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects): camera components holding the settings the scripts set; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Bloom : MonoBehaviour
	{
		public float bloomIntensity;
	}

	public class DepthOfField : MonoBehaviour
	{
		public float focalSize;
	}

	public class MotionBlur : MonoBehaviour
	{
	}

	public class TiltShift : MonoBehaviour
	{
		public float blurArea;
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity;
		public float chromaticAberration;
	}
}
