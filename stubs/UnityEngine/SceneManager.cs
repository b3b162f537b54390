// Stand-in for the Unity engine: the UnityEngine.SceneManagement namespace (two files import it and call nothing from it).
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
