// Stand-in for the Unity engine: AndroidJavaObject; there is no Java VM, so every call answers the default value.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
	}
}
