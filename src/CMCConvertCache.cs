/*
 * Stores three serialized hash strings for a mesh, a texture and an inner value.
 */
using UnityEngine;

public class CMCConvertCache : MonoBehaviour {
	public string MeshHash;
	public string TextureHash;
	public string InnerHash;
}
