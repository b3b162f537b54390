/*
 * Each frame, even in edit mode, publishes m_Center's world position as three global shader
 * floats.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraTest : MonoBehaviour
{
	public GameObject m_Center;
	
	void Update ()
	{
		Shader.SetGlobalFloat("_CenterX", m_Center.transform.position.x);
		Shader.SetGlobalFloat("_CenterY", m_Center.transform.position.y);
		Shader.SetGlobalFloat("_CenterZ", m_Center.transform.position.z);
	}
}
