/*
 * Stores a serialized list of surface names and has no behavior.
 */
using UnityEngine;

public class HiddenSurface : MonoBehaviour {
	public string[] hiddenSurfaces = null;
}
