// Stand-in for the Unity engine: Time, driven by EngineHost.Step.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static Stopwatch s_Watch = Stopwatch.StartNew();
		static float s_Scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Watch.Elapsed.TotalSeconds; } }
		public static float timeScale { get { return s_Scale; } set { s_Scale = Math.Max(0f, value); } }

		/// <summary>
		/// The frame's dt is used as given: unlike Unity, deltaTime is not capped by a maximum
		/// delta time.
		/// </summary>
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * s_Scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			s_Scale = 1f;
			fixedDeltaTime = 0.02f;
			s_Watch = Stopwatch.StartNew();
		}
	}
}
