/*
 * Holds a camera depth, target framing values and a mannequin name.
 */
using UnityEngine;

public class ModelImageSetup : MonoBehaviour
{
	public float m_CameraDepth;
	public Vector3 m_TargetCenter;
	public Vector3 m_TargetRotate;
	public string m_MannequinName;
}
