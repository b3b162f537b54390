using UnityEngine;

public class VelnelinDelUserButton : MonoBehaviour
{
	/// <summary>
	/// Shown only while VelnelinHandler reports online, checked every frame while active.
	/// </summary>
	void Update () 
	{
		gameObject.SetActive( VelnelinHandler.NowOnline () );
	}
	
	void OnClick()
	{
		VelnelinHandler.Delete();
	}
}
