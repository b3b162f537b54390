/*
 * Runs two in-game camera effects as coroutines: a short slow-motion spell and an enemy-appearance
 * camera move with speed-line particles. Awake instantiates the in and out speed-line prefabs,
 * Start parents them hidden to the main camera, and OnDestroy destroys them. PlayEnemyAppearCamera
 * ends any skill movie, slows time, and samples Clip_In and then Clip_Out on this object to steer
 * the camera. It then restores the saved camera pose and normal time. bPlayingAppearanceCamera
 * makes the slow-motion coroutine give way to it.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class StageEffectController : MonoBehaviour
{
    [SerializeField]
    GameObject _MainCamera;

    [SerializeField]
    GameObject Intensiveline_In;
    /// <summary>
    /// Scene instances created in Awake; the serialized fields above hold only the prefabs.
    /// </summary>
    GameObject _Intensiveline_In;

    [SerializeField]
    GameObject Intensiveline_Out;
    GameObject _Intensiveline_Out;

    [SerializeField]
    AnimationClip Clip_In;

    [SerializeField]
    AnimationClip Clip_Out;

    public float fCameraSpeed = 1f;

    [SerializeField]
    private float SlowSpeed_1 = 0.5f;

    [SerializeField]
    private float SlowSpeed_2 = 0.15f;

    public static StageEffectController instance { get; private set; }

    public bool bPlayingAppearanceCamera { get; private set; }
	public bool bPlayingSlowInFlash { get; private set; }

	void Awake()
    {
        // Only the first instance becomes the singleton, but every instance still creates its own
        // speed lines.
        if ( instance == null)
        {
            instance = this;
        }

        _Intensiveline_In = GameObject.Instantiate(Intensiveline_In);
        if ( null != _Intensiveline_In)
        {
            _Intensiveline_In.active = false;
        }
        _Intensiveline_Out = GameObject.Instantiate(Intensiveline_Out);
        if( null != _Intensiveline_Out)
        {
            _Intensiveline_Out.active = false;
        }
    }

    void Start()
    {
        bPlayingAppearanceCamera = false;
        if (null != _Intensiveline_In)
        {
            // The prefab's local position becomes an offset from the camera, and parenting then
            // keeps the lines moving with the camera.
            _Intensiveline_In.transform.position = _MainCamera.transform.position + _Intensiveline_In.transform.localPosition;
            _Intensiveline_In.transform.parent = _MainCamera.transform;
            _Intensiveline_In.active = false;
        }
        if( null != _Intensiveline_Out)
        {
            _Intensiveline_Out.transform.position = _MainCamera.transform.position + _Intensiveline_Out.transform.localPosition;
            _Intensiveline_Out.transform.parent = _MainCamera.transform;
            _Intensiveline_Out.active = false;
        }
    }

	void OnDestroy()
	{
		if ( null != _Intensiveline_In)
		{
			Destroy(_Intensiveline_In);
			_Intensiveline_In = null;
		}
		if ( null != _Intensiveline_Out)
		{
			Destroy(_Intensiveline_Out);
			_Intensiveline_Out = null;
		}
	}

	/// <summary>
	/// Holds time scale at 0.15 for two real seconds, counted with unscaledDeltaTime so the
	/// slowdown does not stretch the wait. Leaving InGame ends it early and restores speed. If the
	/// appearance camera starts, this returns at once without touching time scale and leaves that
	/// to the other coroutine.
	/// </summary>
	public IEnumerator PlaySlowMotion()
	{
		if ( bPlayingAppearanceCamera == true )
		{
			yield break;
		}

		Time.timeScale = 0.15f;
		bPlayingSlowInFlash = true;

		float fDelta = 0;
		while ( fDelta < 2.0f )
		{
			if ( GameController.instance.state != GameController.State.InGame )
			{
				break;
			}

			if ( bPlayingAppearanceCamera == true )
			{
				bPlayingSlowInFlash = false;
				yield break;
			}

			fDelta += Time.unscaledDeltaTime;
			yield return 0;
		}

		Time.timeScale = 1f;
		bPlayingSlowInFlash = false;
		yield return 0;
	}

    public IEnumerator PlayEnemyAppearCamera(Vector3 TargetPos)
    {
        if ( null == _MainCamera )
        {
            yield break;
        }

        // Exits if an appearance is already running or the game is not InGame. LineDefense maps
        // also need both destinations, and while CommandModeController exists, at least one living
        // enemy.
        if( bPlayingAppearanceCamera == true )
        {
            yield break;
        }

        if( GameController.instance.state != GameController.State.InGame)
        {
            yield break;
        }

        MapType mapType = Map.instance.mapType;
        if (mapType == MapType.LineDefense)
        {
            if (Map.instance.playerDestinationForLineDefense == null )
            { 
                yield break;
            }
            if (Map.instance.enemyDestination == null)
            {
                yield break;
            }

            if (GameController.instance.state == GameController.State.InGame && CommandModeController.instance)
            {
                if (GameController.instance.IsAllEnemyDead())
                {
                    yield break;
                }
            }
        }

        // A running skill movie is cut short, so the two sequences do not both drive time scale
        // and cameras.
        if ( SkillMovieController.instance.Playing)
        {
            SkillMovieController.instance.PlayFinish();
        }

        // Both the parent and camera poses are saved because the Out phase moves the parent; all
        // four values are restored at the end.
        Vector3 CurrentPos_Parent = _MainCamera.transform.parent.position;
        Quaternion CurrentRot_Parent = _MainCamera.transform.parent.rotation;
        Vector3 CurrentPos = _MainCamera.transform.position;
        Quaternion CurrentRot = _MainCamera.transform.rotation;

        bPlayingAppearanceCamera = true;

        // Time scale slows only the world; clip playback below advances by unscaledDeltaTime times
        // fCameraSpeed.
        Time.timeScale = SlowSpeed_1;
        Mathf.Clamp(Time.timeScale, 0.1f, 1f);

        ParticleSystem particleIn = null;
        if ( null != _Intensiveline_In)
        {
            particleIn = _Intensiveline_In.GetComponentInChildren<ParticleSystem>();
        }
        if ( null != particleIn)
        {
            particleIn.time = 0;
        }

        ParticleSystem particleOut = null;
        if (null != _Intensiveline_Out)
        {
            particleOut = _Intensiveline_Out.GetComponentInChildren<ParticleSystem>();
        }
        if ( null != particleOut)
        {
            particleOut.time = 0;
            particleOut.gameObject.active = false;
        }

        // Play In
        Clip_In.SampleAnimation(gameObject, 0);
        // The clip animates this object's transform, and the camera is placed at TargetPos plus
        // that position.
        _MainCamera.transform.position = (TargetPos + gameObject.transform.position);
        if (null != _Intensiveline_In)
        {
            _Intensiveline_In.active = true;
        }

        // Example: a 1.5 s clip at 60 fps with fCameraSpeed 1 lasts about 90 frames whatever the
        // time scale; with fCameraSpeed 2 it lasts about 45.
        for (float fDelta = 0;fDelta < Clip_In.length;fDelta+= Time.unscaledDeltaTime * fCameraSpeed)
        {
            if (GameController.instance.state != GameController.State.InGame)
            {
                break;
            }

            if ( null != particleIn)
            {
                // The particles are stepped by hand with unscaled time, so the lines play at full
                // speed during slow motion.
                particleIn.Simulate(Time.unscaledDeltaTime, true, false);
            }

            Clip_In.SampleAnimation(gameObject, fDelta);
            _MainCamera.transform.position = (TargetPos + gameObject.transform.position);
            _MainCamera.transform.rotation = gameObject.transform.rotation;

            yield return 0;
        }

        if (GameController.instance.state == GameController.State.InGame)
        {
            // One extra frame passes before the Out phase begins.
            yield return 0;
            Time.timeScale = SlowSpeed_2;
            Mathf.Clamp(Time.timeScale, 0.1f, 1f);

            // Play Out
            Clip_Out.SampleAnimation(gameObject, 0);
            // The Out phase drops TargetPos.x and also moves the camera's parent, which is why the
            // parent pose was saved.
            TargetPos.x = 0f;
            _MainCamera.transform.parent.position = (TargetPos + gameObject.transform.position);
            if (null != _Intensiveline_Out)
            {
                _Intensiveline_Out.active = true;
            }
            if ( null != particleOut)
            {
                particleOut.gameObject.active = true;
            }
            for (float fDelta = 0; fDelta < Clip_Out.length; fDelta += Time.unscaledDeltaTime * fCameraSpeed)
            {
                if (GameController.instance.state != GameController.State.InGame)
                {
                    break;
                }

                // The In lines keep being stepped during Out, alongside the Out lines.
                if (null != particleIn)
                {
                    particleIn.Simulate(Time.unscaledDeltaTime, true, false);
                }
                if (null != particleOut)
                {
                    particleOut.Simulate(Time.unscaledDeltaTime, true, false);
                }

                Clip_Out.SampleAnimation(gameObject, fDelta);
                _MainCamera.transform.position = (TargetPos + gameObject.transform.position);
                _MainCamera.transform.rotation = gameObject.transform.rotation;

                yield return 0;
            }
        }

        // This cleanup also runs when leaving InGame cut either loop short.
        if ( null != _Intensiveline_In)
        {
            _Intensiveline_In.active = false;
        }
        if ( null != _Intensiveline_Out)
        {
            _Intensiveline_Out.active = false;
        }

        // The parent is restored before the child, so the parent's move does not shift the
        // camera's saved world pose.
        _MainCamera.transform.parent.rotation = CurrentRot_Parent;
        _MainCamera.transform.parent.position = CurrentPos_Parent;
        _MainCamera.transform.rotation = CurrentRot;
        _MainCamera.transform.position = CurrentPos;

        Time.timeScale = 1f;
        bPlayingAppearanceCamera = false;

        yield return 0;
    }
}
