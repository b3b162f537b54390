/*
 * Copies serialized fog, ambient light, halo, flare and skybox values into the global
 * RenderSettings at Start. ReInit reapplies them by running Start again.
 */
using UnityEngine;

public class RenderSettingsInitializer : MonoBehaviour {
	public bool fog;
	public FogMode fogMode;
	public Color fogColor;
	public float fogDensity;
	public float fogStartDistance;
	public float fogEndDistance;
	public Color ambientLight;
	public float haloStrength;
	public float flareStrength;
	public Material skybox;
	
	// Use this for initialization
	private void Start() {
		// Every setting is overwritten unconditionally, so the fog values are applied even when
		// fog is false.
		RenderSettings.fog = fog;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;
		RenderSettings.ambientLight = ambientLight;
		RenderSettings.haloStrength = haloStrength;
		RenderSettings.flareStrength = flareStrength;
		RenderSettings.skybox = skybox;
	}
	
	private void ReInit()
	{
		Start();
	}
}
