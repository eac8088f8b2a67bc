// Stand-in for the TinyTween plug-in: tweens that the caller advances with Update(deltaTime).
using System;
using UnityEngine;

namespace TinyTween
{
	/// <summary>Maps progress 0..1 of a tween to the 0..1 share of the way from start to end.</summary>
	public delegate float ScaleFunc(float progress);

	public enum TweenState
	{
		Running,
		Stopped
	}

	public enum StopBehavior
	{
		AsIs,
		ForceComplete
	}

	public static class ScaleFuncs
	{
		public static readonly ScaleFunc Linear = p => p;
		public static readonly ScaleFunc QuadraticEaseIn = p => p * p;
		public static readonly ScaleFunc QuadraticEaseOut = p => p * (2f - p);
		public static readonly ScaleFunc SineEaseIn = p => 1f - (float)Math.Cos(p * Math.PI * 0.5);
		public static readonly ScaleFunc SineEaseOut = p => (float)Math.Sin(p * Math.PI * 0.5);
		public static readonly ScaleFunc SineEaseInOut = p => 0.5f * (1f - (float)Math.Cos(p * Math.PI));
	}

	/// <summary>
	/// Runs from StartValue to EndValue over Duration seconds. A new tween is Stopped; Start makes it
	/// Running and Update moves CurrentTime on until the end is reached, where it stops on EndValue.
	/// </summary>
	public abstract class Tween<T>
	{
		private ScaleFunc mScaleFunc;

		public TweenState State { get; private set; } = TweenState.Stopped;
		private T StartValue { get; set; }
		public T EndValue { get; private set; }
		public T CurrentValue { get; private set; }
		public float Duration { get; private set; }
		public float CurrentTime { get; private set; }

		public void Start(T start, T end, float duration, ScaleFunc scaleFunc)
		{
			StartValue = start;
			EndValue = end;
			CurrentValue = start;
			Duration = duration;
			CurrentTime = 0f;
			mScaleFunc = scaleFunc ?? ScaleFuncs.Linear;
			State = TweenState.Running;
		}

		public void Update(float elapsedTime)
		{
			if (State != TweenState.Running)
			{
				return;
			}

			CurrentTime += elapsedTime;
			if (CurrentTime >= Duration)
			{
				CurrentTime = Duration;
				CurrentValue = EndValue;
				State = TweenState.Stopped;
				return;
			}

			CurrentValue = Lerp(StartValue, EndValue, mScaleFunc(CurrentTime / Duration));
		}

		public void Stop(StopBehavior stopBehavior)
		{
			if (State != TweenState.Running)
			{
				return;
			}

			if (stopBehavior == StopBehavior.ForceComplete)
			{
				CurrentTime = Duration;
				CurrentValue = EndValue;
			}
			State = TweenState.Stopped;
		}

		protected abstract T Lerp(T start, T end, float t);
	}

	public class FloatTween : Tween<float>
	{
		protected override float Lerp(float start, float end, float t)
		{
			return start + (end - start) * t;
		}
	}

	public class Vector2Tween : Tween<Vector2>
	{
		protected override Vector2 Lerp(Vector2 start, Vector2 end, float t)
		{
			return new Vector2(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t);
		}
	}

	public class Vector3Tween : Tween<Vector3>
	{
		protected override Vector3 Lerp(Vector3 start, Vector3 end, float t)
		{
			return new Vector3(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t, start.z + (end.z - start.z) * t);
		}
	}

	public class ColorTween : Tween<Color>
	{
		protected override Color Lerp(Color start, Color end, float t)
		{
			return new Color(start.r + (end.r - start.r) * t, start.g + (end.g - start.g) * t, start.b + (end.b - start.b) * t, start.a + (end.a - start.a) * t);
		}
	}
}
