/*
 * Places a background model's camera along a scroll path and drives its parallax layers from one
 * scroll value. With waypoints, SetScroll interpolates the camera between neighbouring waypoints;
 * without them, it moves a target between a begin and an end marker. Either way the position is
 * mapped to -1..1 for the MenuBackground layers, and eventEnable shows the open gate and hides the
 * closed one, or the reverse. SetOffset shifts an offset object along the axes of a reference
 * transform.
 */
using UnityEngine;

public class MenuBackgroundRoot : MonoBehaviour {
	
	[SerializeField] MenuBackground m_MenuBackground = null;
	[SerializeField] GameObject m_ScrollTarget = null;
	[SerializeField] GameObject m_ScrollBeginPosition = null;
	[SerializeField] GameObject m_ScrollEndPosition = null;
	[SerializeField] Camera m_ScrollCamera = null;
	[SerializeField] GameObject[] m_ScrollPositions = null;
	[SerializeField] GameObject m_Offset = null;
	[SerializeField] Transform m_OffsetRotate = null;
	[SerializeField] Vector2 m_OffsetSize;
	[SerializeField] GameObject m_EventGateOpen = null;
	[SerializeField] GameObject m_EventGateClosed = null;
	[SerializeField] bool m_FadeSwitch;
	public Camera SourceCamera
	{
		get {
			return m_ScrollCamera;
		}
	}
	
	public bool GetFadeSwitch()
	{
		return m_FadeSwitch;
	}
	
	// Use this for initialization
	void Start () {
		// Passing true includes inactive children, so every light under the model is turned off,
		// along with its shadows.
		Light[] lights = GetComponentsInChildren<Light>(true);
		foreach(Light light in lights)
		{
			light.shadows = LightShadows.None;
			light.enabled = false;
		}
	}
	
	public void SetScroll(float v, int max, bool eventEnable)
	{
		int maxPos;
		float position;

		
		// Here v counts waypoints and max is not used for the movement. Example: 4 waypoints and v
		// = 1.25 give the segment from waypoint 1 to 2 at 25%. A v above 3 is clamped to 3, which
		// uses the last waypoint directly.
		if(m_ScrollPositions != null && 0 < m_ScrollPositions.Length)
		{
			maxPos = m_ScrollPositions.Length;
			
			position = Mathf.Min(v, (float)(maxPos - 1));
			
			{
				int currentPosition = Mathf.FloorToInt(position);
				float lv = position - currentPosition;
				
				Vector3 pos;
				Quaternion rotate;
				
				if(currentPosition < m_ScrollPositions.Length - 1)
				{
					pos = Vector3.Lerp(m_ScrollPositions[currentPosition].transform.localPosition, m_ScrollPositions[currentPosition + 1].transform.localPosition, lv);
					rotate = Quaternion.Lerp(m_ScrollPositions[currentPosition].transform.localRotation, m_ScrollPositions[currentPosition + 1].transform.localRotation, lv);
				}
				else
				{
					pos = m_ScrollPositions[currentPosition].transform.localPosition;
					rotate = m_ScrollPositions[currentPosition].transform.localRotation;
				}
				
				m_ScrollCamera.transform.localPosition = pos;
				m_ScrollCamera.transform.localRotation = rotate;
				
				if(m_MenuBackground != null)
				{
					// The layer object follows the camera in x and z but keeps its own height.
					pos.y = m_MenuBackground.transform.localPosition.y;
					m_MenuBackground.transform.localPosition = pos;
				}
			}
		}
		else
		{
			maxPos = max;
			position = v;
			
			// The fraction of the path is v / (max - 1); for example, max = 5 and v = 2 give 0.5,
			// halfway between the begin and end markers. Lerp clamps this fraction to 0..1.
			v = v / (maxPos - 1);
			m_ScrollTarget.transform.localPosition = Vector3.Lerp(m_ScrollBeginPosition.transform.localPosition, m_ScrollEndPosition.transform.localPosition, v);
			m_ScrollTarget.transform.localRotation = Quaternion.Lerp(m_ScrollBeginPosition.transform.localRotation, m_ScrollEndPosition.transform.localRotation, v);
		}
		
		// Maps 0..maxPos-1 to -1..1; for example, maxPos = 5 and position = 2 give 0, and the
		// layers receive the negated value.
		position = position / (maxPos - 1) * 2.0f - 1.0f;
		
		if(m_MenuBackground != null)
		{
			m_MenuBackground.SetScroll(-position);
		}
		
		if(m_EventGateOpen != null)
		{
			m_EventGateOpen.SetActive(eventEnable);
		}
		
		if(m_EventGateClosed != null)
		{
			m_EventGateClosed.SetActive(!eventEnable);
		}
	}
	
	public void SetOffset(Vector2 ofs)
	{
		if(m_Offset != null && m_OffsetRotate != null)
		{
			Vector3 up;
			Vector3 right;
			
			// The reference's up and right axes are converted through m_Offset's world-to-local
			// matrix. Then ofs, scaled per axis by m_OffsetSize, sets the local position; ofs (1,
			// 0) with m_OffsetSize.x = 2 moves 2 units along that converted right axis.
			var m = m_Offset.transform.worldToLocalMatrix;
			up = m.MultiplyVector(m_OffsetRotate.up);
			right = m_Offset.transform.worldToLocalMatrix.MultiplyVector(m_OffsetRotate.right);
			m_Offset.transform.localPosition = up * ofs.y * m_OffsetSize.y + right * ofs.x * m_OffsetSize.x;
		}
	}

	public void SetCameraDepth(int depth)
	{
		m_ScrollCamera.depth = depth;
	}
}
