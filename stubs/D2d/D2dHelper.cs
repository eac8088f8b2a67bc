// Stand-in for Destructible 2D's D2dHelper (only the damping the gallery gun sample uses).
using System;

namespace Destructible2D
{
	public static class D2dHelper
	{
		/// <summary>
		/// The share of the remaining way to move this frame when easing at the given speed, so
		/// that the ease does not depend on the frame rate: 1 - e^(-speed * deltaTime).
		/// </summary>
		public static float DampenFactor(float speed, float deltaTime)
		{
			return 1f - (float)Math.Exp(-speed * deltaTime);
		}
	}
}
