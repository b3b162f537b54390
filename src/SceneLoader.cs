/*
 * Public methods that each load one fixed scene by name.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
	public void LoadTestScene()
	{
		Application.LoadLevel("Map10000");
	}

	public void LoadCharTestScene()
	{
		Application.LoadLevel("chartest");
	}
}
