/*
 * Applies serialized lightmap textures, mode, color space and light probes to the global
 * LightmapSettings in Start. It then sets each listed renderer's stored lightmap index and
 * scale/offset.
 */
using UnityEngine;

/// <summary>
/// Serializable near/far texture pair; Start turns each element into one Unity LightmapData.
/// </summary>
[System.Serializable]
public class LightmapDataData {
	public Texture2D lightmapFar;
	public Texture2D lightmapNear;
}

[System.Serializable]
public class LightmapRendererData {
	public Renderer renderer;
	public int lightmapIndex;
	public Vector4 lightmapScaleOffset;
}

public class LightmapInitializer : MonoBehaviour {
	public LightmapDataData[] lightmaps;
	public LightmapsMode lightmapsMode;
	public ColorSpace bakedColorSpace;
	public LightProbes lightProbes;
	public LightmapRendererData[] renderers;
	
	// Use this for initialization
	private void Start () {
		// A null or empty list leaves the current global lightmaps, mode, color space and probes
		// untouched.
		if(lightmaps != null && 0 < lightmaps.Length)
		{
			LightmapData[] unityData = new LightmapData[lightmaps.Length];
			for (int i = 0; i < lightmaps.Length; i++) {
				unityData [i] = new LightmapData ();
				unityData [i].lightmapNear = lightmaps [i].lightmapNear;
				unityData [i].lightmapFar = lightmaps [i].lightmapFar;
			}
			LightmapSettings.lightmaps = unityData;
			LightmapSettings.lightmapsMode = lightmapsMode;
			LightmapSettings.bakedColorSpace = bakedColorSpace;
			LightmapSettings.lightProbes = lightProbes;
		}
		if(renderers != null)
		{
			foreach(var rendererData in renderers)
			{
				// Null renderer entries are skipped; lightmapIndex indexes into the lightmaps
				// array set above.
				if(rendererData.renderer != null)
				{
					rendererData.renderer.lightmapIndex = rendererData.lightmapIndex;
					rendererData.renderer.lightmapScaleOffset = rendererData.lightmapScaleOffset;
				}
			}
		}
	}
	
	/// <summary>
	/// Reapplies the same settings by running Start again.
	/// </summary>
	private void ReInit()
	{
		Start();
	}
}
