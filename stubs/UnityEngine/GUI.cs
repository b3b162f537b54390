// Stand-in for the Unity engine: immediate-mode GUI and Gizmos; there is no screen, so drawing calls do nothing.
namespace UnityEngine
{
	public class GUIStyle
	{
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
