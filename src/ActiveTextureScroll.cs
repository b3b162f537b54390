/*
 * Scrolls one material's main texture offset on this object's MeshRenderer at a constant rate. The
 * material is picked once in Start, and the offset advances every frame.
 */
using UnityEngine;

public class ActiveTextureScroll : MonoBehaviour {
	public int materialId;
	public Vector2 scroll;
	private Material mat = null;
	private Vector2 offset;
	
	public bool ignoreTimeScale = true;
	
	// Use this for initialization
	private void Start () {
		var renderer = GetComponent<MeshRenderer>();
		if (renderer == null) {
			enabled = false;
			return;
		}
		
		// An out-of-range materialId falls back to the renderer's main material.
		if (materialId < renderer.materials.Length) {
			mat = renderer.materials[materialId];
		} else {
			mat = renderer.material;
		}
		if (mat == null) {
			enabled = false;
		}
	}
	
	// Update is called once per frame
	private void Update () {
		// The offset grows by scroll per second; e.g. scroll (0.5, 0) over 2 s moves it 1 along x.
		// RealTime is used unless ignoreTimeScale is false.
		offset += scroll * (ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime);
		mat.mainTextureOffset = offset;
	}
}
