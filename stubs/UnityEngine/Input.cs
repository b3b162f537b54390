// Stand-in for the Unity engine: Input; there is no device, so nothing is ever touched or pressed.
namespace UnityEngine
{
	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static bool GetMouseButton(int button) { return false; }
	}
}
