/*
 * Asset type that only stores an inspector-assigned shader array.
 */
using UnityEngine;

public class CommonAsset : ScriptableObject {
	public Shader[] shaders;
}
