// Stand-in for the SAUIM soft mask plug-in's SoftMaskScript: holds the alpha mask texture; nothing is rendered.
using UnityEngine;

namespace RandomchaosLtd.SAUIM
{
	public class SoftMaskScript : MonoBehaviour
	{
		public Texture AlphaMask;
	}
}
