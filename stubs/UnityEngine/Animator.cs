// Stand-in for the Unity engine: Animator; without controller data it only remembers the state it was told to play.
namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
	}

	public class Animator : Behaviour
	{
		int m_State;

		public AnimatorUpdateMode updateMode { get; set; }

		public void Play(string stateName) { m_State = StringToHash("Base Layer." + stateName); }
		public void SetTrigger(string name) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { nameHash = m_State }; }

		// CRC-32 of the name, as Unity hashes state names.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			return (int)~crc;
		}
	}
}
