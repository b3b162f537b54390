/*
 * Plays a unit's skill movie. Play sets Playing and starts coroutines that stop time, place a copy
 * of the unit's model on layer 24 under a temporary ObjectRoot, and mount the movie camera on a
 * camera node in that copy. They then run the cut-in, followed by the skill itself. When the movie
 * ends, or when PlayFinish is called from outside, _PlayFinish stops the coroutines, restores fog
 * and time scale, hides the movie camera and UI, and destroys the copy.
 */
using UnityEngine;
using System.Collections;

public class SkillMovieController : MonoBehaviour
{

	[SerializeField]
	private GameObject m_UIRoot;
	[SerializeField]
	private UIPanel	m_RootPanel;
	[SerializeField]
	private GameObject skillCutinPrefab;

	[SerializeField]
	private GameObject skillCutinEnemyPrefab;

	[SerializeField]
	private GameObject m_MainCamera;

	[SerializeField]
	private GameObject m_MovieCamera;

	[SerializeField]
	private GameObject m_MovieBGCamera;

	public GameObject skillBackground;

	private GameObject m_ObjectRoot;

	private bool m_Fog;

	public static SkillMovieController instance { get; private set; }

	public bool Playing { get; private set; }

	public GameObject GetMovieCamera()
	{
		return m_MovieCamera;
	}

	private void Awake()
	{
		instance = this;
		Playing = false;
	}

	/// <summary>
	/// Picks the enemy or ally prefab by unit.isEnemy, then fills and fires it; both callbacks only
	/// hide the cut-in, and ___Play destroys it later.
	/// </summary>
	public SkillCutin SkillCutin(UnitController unit)
	{
		GameObject obj;
		if (unit.isEnemy)
		{
			obj = Util.Instantiate(skillCutinEnemyPrefab, m_RootPanel.gameObject.transform);
		}
		else
		{
			obj = Util.Instantiate(skillCutinPrefab, m_RootPanel.gameObject.transform);
		}

		var skillCutin = obj.GetComponent<SkillCutin>();
		skillCutin.SetUnit(unit);
		skillCutin.Fire(new EventDelegate(() => { skillCutin.gameObject.SetActive(false); }), new EventDelegate(() => skillCutin.gameObject.SetActive(false)));

		return skillCutin;
	}

	public void PlayFinish()
	{
		_PlayFinish();
	}

	private void _PlayFinish()
	{
		// Stopping the coroutines first keeps an unfinished movie from changing the camera or time
		// scale after teardown.
		StopAllCoroutines();

		RenderSettings.fog = m_Fog;

		skillBackground.SetActive(false);
		m_MovieCamera.transform.parent = this.transform;
		Time.timeScale = 1f;
		m_MovieCamera.SetActive(false);
		m_UIRoot.SetActive(false);

		if (m_ObjectRoot != null)
		{
			Object.Destroy(m_ObjectRoot);
			m_ObjectRoot = null;
		}

		Playing = false;
	}

	public void Play(UnitController unit, IDamageable target)
	{
		Playing = true;

		StartCoroutine(_Play(unit, target));
	}

	private IEnumerator _Play(UnitController unit, IDamageable target)
	{
		// Runs the real work as its own coroutine on this component, so StopAllCoroutines in
		// _PlayFinish still reaches it.
		StartCoroutine(__Play(unit, target));

		yield return null;
	}

	private IEnumerator __Play(UnitController unit, IDamageable target)
	{
		if (CommandModeController.instance != null)
		{
			CommandModeController.instance.HideUnitStatusWindow();
			CommandModeController.instance.CloseUnitStatusWindow();
		}

		m_UIRoot.SetActive(true);
		m_MovieCamera.GetComponent<Camera>().fieldOfView = m_MainCamera.GetComponent<Camera>().fieldOfView;
		m_MovieBGCamera.GetComponent<Camera>().fieldOfView = m_MainCamera.GetComponent<Camera>().fieldOfView;

		m_ObjectRoot = new GameObject("ObjectRoot");

		m_ObjectRoot.transform.parent = transform;
		m_ObjectRoot.transform.localPosition = Vector3.zero;
		m_ObjectRoot.transform.localRotation = Quaternion.identity;
		m_ObjectRoot.transform.localScale = Vector3.one;

		Time.timeScale = 0f;

		m_MovieCamera.transform.localPosition = m_MainCamera.transform.localPosition;
		m_MovieCamera.transform.localRotation = m_MainCamera.transform.localRotation;
		m_MovieCamera.transform.localScale = m_MainCamera.transform.localScale;

		m_MovieCamera.SetActive(true);

		UnitControllerBase ucb = null;

		// Takes the first UnitControllerBase on the copy that is not a UnitController; that
		// component plays the movie.
		foreach (UnitControllerBase ct in ModelTool.CopyModel(unit.gameObject).GetComponents<UnitControllerBase>())
		{
			if (null == ct as UnitController)
			{
				ucb = ct;
				break;
			}

		}

		// Only direct children are checked, and only the first one tagged MainCamera is removed.
		for(int Work_I = 0;Work_I < ucb.transform.childCount;Work_I++)
		{
			Transform Child = ucb.transform.GetChild(Work_I);
			if (0 == string.Compare(Child.gameObject.tag, "MainCamera"))
			{
				Object.Destroy(Child.gameObject);
				break;
			}
		}

		NGUITools.SetLayer(ucb.gameObject, 24);
		ucb.transform.parent = m_ObjectRoot.transform;

		ucb.transform.localPosition = unit.gameObject.transform.position;
		ucb.transform.localRotation = unit.gameObject.transform.rotation;
		ucb.transform.localScale = unit.gameObject.transform.localScale;

		// The fog setting is saved here and restored by _PlayFinish.
		m_Fog = RenderSettings.fog;
		RenderSettings.fog = false;

		skillBackground.SetActive(true);
		skillBackground.transform.position = unit.cachedTransform.position;
		skillBackground.transform.localScale = unit.cachedTransform.localScale;

		// When the copy has a "Camera" node, the movie camera rides it and renders only layer 24,
		// where the copy sits; otherwise it keeps the main camera's pose.
		Transform cameraParent = Util.FindInChildren(ucb.transform, "Camera");
		if(cameraParent != null)
		{
			m_MovieCamera.transform.parent = cameraParent;
			m_MovieCamera.transform.localPosition = Vector3.zero;
			m_MovieCamera.transform.localRotation = Quaternion.identity;
			m_MovieCamera.GetComponent<Camera>().cullingMask = (1 << 24);
		}

		yield return StartCoroutine(___Play(unit, ucb, target));

		PlayFinish();
	}

	private IEnumerator ___Play(UnitController uc, UnitControllerBase ucb, IDamageable target)
	{
		var skillCutin = SkillCutin(uc);
		QuantizedAnimation qa = ucb.PlaySkillMovie(skillCutin, target, uc);

		// Yields frame by frame even though time scale is 0, until the copy reports that the
		// cut-in is done.
		while (ucb.skillCutinPlaying)
		{
			yield return 0;
		}

		Object.Destroy(skillCutin.gameObject);
		// Time resumes and the copy moves to layer 31 before uc.KickSkill starts the skill.
		Time.timeScale = 1f;

		NGUITools.SetLayer(ucb.gameObject, 31);
		m_MovieCamera.GetComponent<Camera>().cullingMask = 1097826304;

		uc.KickSkill(target, ucb);

		while (ucb.skillMoviePlaying)
		{
			yield return 0;
		}

		// Once the movie stops, the copy's animation is disabled and the camera is limited to
		// layer 24 again; __Play then calls PlayFinish.
		qa.enabled = false;

		m_MovieCamera.GetComponent<Camera>().cullingMask = (1 << 24);
	}

	/// <summary>
	/// ORs a unit layer mask into the current culling mask; the later mask assignments in ___Play
	/// overwrite it.
	/// </summary>
	public void VisiblePlayer()
	{
		m_MovieCamera.GetComponent<Camera>().cullingMask = m_MovieCamera.GetComponent<Camera>().cullingMask | LayerSettings.PLAYER_UNIT_MASK;
	}

	public void VisibleEnemy()
	{
		m_MovieCamera.GetComponent<Camera>().cullingMask = m_MovieCamera.GetComponent<Camera>().cullingMask | LayerSettings.ENEMY_UNIT_MASK;
	}


}
