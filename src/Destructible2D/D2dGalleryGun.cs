using UnityEngine;

namespace Destructible2D
{
	[AddComponentMenu("Destructible 2D/D2D Gallery Gun")]
	[HelpURL("https://help.example/d2d/wiki/D2dGalleryGun")]
	public class D2dGalleryGun : MonoBehaviour
	{
		/// <summary>The prefab spawned at the muzzle of the gun when shooting</summary>
		[Tooltip("The prefab spawned at the muzzle of the gun when shooting")]
		public GameObject MuzzlePrefab;

		/// <summary>The prefab spawned at the mouse position when shooting</summary>
		[Tooltip("The prefab spawned at the mouse position when shooting")]
		public GameObject BulletPrefab;

		/// <summary>How much the mouse position relates to the gun position</summary>
		[Tooltip("How much the mouse position relates to the gun position")]
		public float MoveScale = 0.25f;

		/// <summary>How quickly the gun moves to its atrget position</summary>
		[Tooltip("How quickly the gun moves to its atrget position")]
		public float MoveSpeed = 5.0f;
		
		protected virtual void Update()
		{
			var localPosition = transform.localPosition;
			// Offset of the mouse from screen centre, scaled. At width 1920 with mouse x 1160:
			// (1160 - 960) * 0.25 = 50. Integer division drops the half for odd widths.
			var targetX       = (Input.mousePosition.x - Screen.width / 2) * MoveScale;
			var targetY       = (Input.mousePosition.y - Screen.height / 2) * MoveScale;
			var dampen        = D2dHelper.DampenFactor(MoveSpeed, Time.deltaTime);

			// Lerp clamps the factor to 0..1, so the gun eases toward the target and never
			// overshoots it.
			localPosition.x = Mathf.Lerp(localPosition.x, targetX, dampen);
			localPosition.y = Mathf.Lerp(localPosition.y, targetY, dampen);

			transform.localPosition = localPosition;

			// Fire?
			if (Input.GetMouseButtonDown(0) == true)
			{
				// With no main camera the muzzle still spawns, but no bullet does.
				var camera = Camera.main;

				if (MuzzlePrefab != null)
				{
					Instantiate(MuzzlePrefab, transform.position, Quaternion.identity);
				}

				if (BulletPrefab != null && camera != null)
				{
					// Mouse z is 0, so the bullet spawns at the camera's own depth.
					var bulletPosition = camera.ScreenToWorldPoint(Input.mousePosition);

					Instantiate(BulletPrefab, bulletPosition, Quaternion.identity);
				}
			}
		}
	}
}
