// Stand-in for the Unity engine: SystemInfo, QualitySettings, Profiler and Handheld with plain values.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Handheld
	{
		// No screen to play on: the call logs and returns, as a movie skipped at once.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return true;
		}
	}
}
