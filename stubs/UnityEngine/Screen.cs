// Stand-in for the Unity engine: Screen, a fixed-size portrait display (640x960) and SleepTimeout.
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
