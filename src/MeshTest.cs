/*
 * A click starts a coroutine that logs, calls Func4 inside an empty try/catch, waits on a
 * SafeEnumerator wrapping the result, then logs again.
 */
using UnityEngine;
using System.Collections;

public class MeshTest : MonoBehaviour
{
	void Start ()
	{
	}

	public void OnClick()
	{
		StartCoroutine(Func3());
	}
	
	IEnumerator Func3()
	{
		Debug.Log("a");
		Debug.Log("b");
		
		IEnumerator ie = null;
		
		try
		{
			// Func4 has no yield, so its body runs here, within the try.
			ie = Func4();
		}
		catch
		{
		}
		
		yield return StartCoroutine(new SafeEnumerator(ie));
		Debug.Log("c");
	}
	
	IEnumerator Func4()
	{
		int a = 0;
		Debug.Log("1");
		a = a / a;
		Debug.Log("2");
		return null;
	}
	
	void Func1()
	{
		Vector3 a = Vector3.zero;
		Quaternion b = Quaternion.identity;
	}
	
	void Func2(UnitControllerPose uc)
	{
	}
}
