// Stand-in for Unity's 2D colliders and rigidbodies (Collider2D, BoxCollider2D, CircleCollider2D, PolygonCollider2D,
// Rigidbody2D, and the 3D BoxCollider/Rigidbody): bounds for PlayerLoop's trigger check; no physics solver.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		// World-space box around the shape (scaled by the transform).
		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				var size = LocalSize();
				var center = transform.TransformPoint(offset);
				// The box ignores rotation, whereas Unity's bounds enclose the rotated shape.
				return new Bounds(center, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
			}
		}
		internal virtual Vector2 LocalSize() { return Vector2.zero; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2 LocalSize() { return size; }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Vector2 LocalSize() { return new Vector2(radius * 2f, radius * 2f); }
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		internal override Vector2 LocalSize()
		{
			if (points == null || points.Length == 0) return Vector2.zero;
			Vector2 min = points[0], max = points[0];
			foreach (var p in points) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
			return max - min;
		}
	}

	public sealed class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public Vector2 velocity { get; set; }
		/// <summary>
		/// Force goes straight into velocity, with no mass or time step, unlike Unity.
		/// </summary>
		public void AddForce(Vector2 force) { velocity += force; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Force mode divides by mass but not by the time step, and Acceleration is not scaled by
		/// it either, unlike Unity.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += mode == ForceMode.Force || mode == ForceMode.Impulse ? force / mass : force; }
	}
}
