/*
 * Removes its own GameObject as soon as the component starts.
 */
using UnityEngine;

public class DebugButton : MonoBehaviour
{
	void Start ()
	{
		Destroy(this.gameObject);
	}
}
