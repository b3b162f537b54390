using UnityEngine;

public class MenuBackgroundTest : MonoBehaviour {
	public float m_Test;
	public MenuBackgroundRoot m_MenuBackgroundRoot;

	public int m_MaxPosition = 5;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Clamps the test value to 0 through max-1 each frame, so it can be tuned live in the
		// inspector.
		m_MenuBackgroundRoot.SetScroll(Mathf.Max(0.0f, Mathf.Min(m_Test, m_MaxPosition - 1)), m_MaxPosition, true);
	}
}
