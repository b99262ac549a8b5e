// Stand-in for UnityEngine.Time (Unity 4 API): frame clock; the engine host advances it once per frame.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public sealed class Time
	{
		static readonly Stopwatch s_Real = Stopwatch.StartNew();
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		// Game time of the current frame (scaled), seconds since the start.
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }

		public static float realtimeSinceStartup { get { return (float)s_Real.Elapsed.TotalSeconds; } }

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = Math.Max(value, 0.0001f); }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f)
				{
					Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
					return;
				}
				s_TimeScale = value;
			}
		}

		// Starts a frame that lasts realDelta seconds of real time: deltaTime = realDelta * timeScale.
		internal static void Advance(float realDelta)
		{
			float dt = realDelta * s_TimeScale;
			deltaTime = dt;
			time += dt;
			frameCount++;
			smoothDeltaTime = frameCount <= 1 ? dt : smoothDeltaTime + (dt - smoothDeltaTime) * 0.2f;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			smoothDeltaTime = 0f;
			frameCount = 0;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
		}
	}
}
