using UnityEngine;


public class AudioPlaySE : MonoBehaviour {

    /// <summary>
    /// 再生するSE
    /// </summary>
    [SerializeField]
    private SEAudioClip _Target;

    /// <summary>
    /// 一度再生したか
    /// </summary>
    private bool _IsPlayed;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if (_Target == null)
        {
            return;
        }

        // Plays at most once per component. While _Target is null it keeps checking every frame
        // and plays once it is assigned.
        if (_IsPlayed)
        {
            return;
        }
        
        Debug.Log("SEPlay");

        // 再生する
        _Target.Play();

        _IsPlayed = true;

	}
}
