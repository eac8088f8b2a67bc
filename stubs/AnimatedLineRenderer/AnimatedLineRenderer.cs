// Stand-in for the AnimatedLineRenderer plug-in's component: a line whose queued points are drawn one after another over time.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.AnimatedLineRenderer
{
	public class AnimatedLineRenderer : MonoBehaviour
	{
		/// <summary>Seconds taken to draw the line to each next queued point.</summary>
		public float SecondsPerLine = 0.1f;

		/// <summary>The points drawn so far, in order.</summary>
		public List<Vector3> Points = new List<Vector3>();
		public bool IsHighlighted { get; private set; }

		private readonly Queue<Vector3> mQueue = new Queue<Vector3>();
		private float mElapsed;
		private float mResetIn = -1f;

		public void Enqueue(Vector3 pos)
		{
			mQueue.Enqueue(pos);
		}

		public void Reset()
		{
			mQueue.Clear();
			Points.Clear();
			mElapsed = 0f;
			mResetIn = -1f;
		}

		public void ResetAfterSeconds(float seconds)
		{
			mResetIn = seconds;
		}

		public void SetIsHighlighted(bool highlighted)
		{
			IsHighlighted = highlighted;
		}

		private void Update()
		{
			if (mResetIn >= 0f)
			{
				mResetIn -= Time.deltaTime;
				if (mResetIn < 0f)
				{
					Reset();
					return;
				}
			}

			mElapsed += Time.deltaTime;
			while (mQueue.Count > 0 && mElapsed >= SecondsPerLine)
			{
				mElapsed -= SecondsPerLine;
				Points.Add(mQueue.Dequeue());
			}
			if (mQueue.Count == 0)
			{
				mElapsed = 0f;
			}
		}
	}
}
