using UnityEngine;

/// <summary>
/// Restarts the fade tween from its start each time this object starts.
/// </summary>
public class Loading_Communication : MonoBehaviour {

	[SerializeField]
	private TweenAlpha _BaseTweenAlpha;

	// Use this for initialization
	void Start () {
		_BaseTweenAlpha.ResetToBeginning();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
