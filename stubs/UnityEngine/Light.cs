// Stand-in for the Unity engine: Light; it keeps its settings and lights nothing.
namespace UnityEngine
{
	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public LightShadows shadows { get; set; }
	}
}
