/*
 * Singleton set in Awake that turns a replacement shader, matched by the "Dobumori" tag, on and
 * off for its Camera; replaced records which state is active.
 */
using UnityEngine;

public class ShaderReplacement : MonoBehaviour
{
	public static ShaderReplacement instance { get; private set; }

	public bool replaced { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public void Replace()
	{
		GetComponent<Camera>().SetReplacementShader(Shader.Find("SP/Dobumori3"), "Dobumori");
		replaced = true;
	}

	public void Reset()
	{
		GetComponent<Camera>().SetReplacementShader(null, null);
		replaced = false;
	}
}
