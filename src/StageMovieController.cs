/*
 * Plays a scripted cutscene on top of the live stage: a StageMovie asset holds MovieEvent elements
 * that move cameras and units, show dialogue or chat lines, and play sound. Play queues each
 * request, and _Play waits until no movie is running. __Play then clones the units and fairy under
 * a private object root, preloads sounds and animation clips, swaps the game cameras for the movie
 * camera and sets Time.timeScale to zero. ___Play steps through the events, starting some as
 * independent coroutines and awaiting others, and PlayFinish tears everything down. Timing uses
 * TimeProxy and realtime components; taps arrive through OnBaseClick and skips through OnSkip.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class StageMovieController : MonoBehaviour
{
	[SerializeField]
	private
	GameObject m_UIRoot;

	[SerializeField]
	private
	UIPanel m_RootPanel;

	[SerializeField]
	private
	GameObject m_UITalk;

	[SerializeField]
	private
	UILabel m_UITalkCaption;

	[SerializeField]
	private
	UITypewriter m_UITalkMessage;

	[SerializeField]
	private
	GameObject m_UITalkName;

	[SerializeField]
	private
	UILabel m_UITalkNameCaption;

	[SerializeField]
	private
	GameObject m_UITalkNarration;

	[SerializeField]
	private
	UITypewriter m_UITalkNarrationMessage;

	[SerializeField]
	private
	GameObject m_MainFrame;

	[SerializeField]
	private
	GameObject m_MainCamera;

	[SerializeField]
	private
	GameObject m_BGCamera;

	[SerializeField]
	private
	GameObject m_MainUICamera;

	[SerializeField]
	private
	GameObject m_MovieCamera;

	[SerializeField]
	private
	GameObject m_MovieBGCamera;

	[SerializeField]
	private
	GameObject m_BackCamera;

	[SerializeField]
	private
	Camera m_UICamera;

	[SerializeField]
	private
	GameObject m_ScrollTop;

	[SerializeField]
	private
	UIScrollView m_ScrollView;

	[SerializeField]
	private
	GameObject m_ScrollRoot;

	[SerializeField]
	private
	GameObject m_ScrollBar;

	[SerializeField]
	private
	GameObject m_LineChatLPrefb;

	[SerializeField]
	private
	GameObject m_LineChatRPrefb;

	[SerializeField]
	private
	GameObject m_LineNarrationPrefb;

	[SerializeField]
	private
	UIIcon m_CharPicture;

	[SerializeField]
	private
	GameObject m_CharFacePivot;

	[SerializeField]
	private
	GameObject m_TapWaitU;

	[SerializeField]
	private
	GameObject m_TapWaitD;

	[SerializeField]
	private
	GameObject m_TapWaitUE;

	[SerializeField]
	private
	GameObject m_TapWaitDE;

	[SerializeField]
	private
	GameObject m_TapWaitPrefb;

	[SerializeField]
	private
	GameObject m_TapWaitPrefbE;

	[SerializeField]
	private
	GameObject m_MaskCamera;

	/// <summary>
	/// One unit in the movie. It pairs the stage's UnitController, which supplies motions, master
	/// data and entry id, with a cloned model that movie events move, scale and animate without
	/// touching the real unit.
	/// </summary>
	private class UnitBag
	{
		public UnitController unit;
		public GameObject    obj;
		public bool          visible;
	}

	/// <summary>
	/// Player clones are addressed by list index (ev.id is used as a position), while NPC and enemy
	/// clones are searched by entryUnit.id. All three lists are rebuilt in __Play in the order
	/// GameController.GetUnits returns them.
	/// </summary>
	private List<UnitBag>					m_PlayerUnitBag = new List<UnitBag>();
	private List<UnitBag>					m_NPCUnitBag    = new List<UnitBag>();
	private List<UnitBag>					m_EnemyUnitBag  = new List<UnitBag>();
	/// <summary>
	/// Prefabs spawned by PrefabCreate events. _PlayFinish either reparents them under
	/// m_ObjectRoot, so they are destroyed along with it, or destroys them directly.
	/// </summary>
	private List<GameObject>				m_PrefabBag     = new List<GameObject>();
	/// <summary>
	/// Keyed by the event message, the sound's file name. Filled once per distinct name during
	/// setup, and each entry's object is destroyed at teardown.
	/// </summary>
	private Dictionary<string, EventSEAudio>	m_SEs           = new Dictionary<string, EventSEAudio>();
	private Dictionary<string, EventVoiceAudio>	m_Voices        = new Dictionary<string, EventVoiceAudio>();

	/// <summary>
	/// Set by OnBaseClick and cleared at the start of each tap wait, so only a tap made during the
	/// wait releases it.
	/// </summary>
	private bool							m_Tap           = false;
	private bool							m_Playing       = false;
	/// <summary>
	/// Plays asked for while a movie plays, in order. _PlayFinish starts the first again after its
	/// StopAllCoroutines, and it leaves the queue when its movie starts.
	/// </summary>
	private Queue<IEnumerator>				m_QueuedPlays   = new Queue<IEnumerator>();
	private bool							m_DebugPlaying  = false;
	/// <summary>
	/// Speed given to Play; the same value is pushed into TimeProxy.speed, which scales every
	/// event's timing.
	/// </summary>
	private float							m_PlaySpeedDef  = 0.0f;
	/// <summary>
	/// Running vertical offset of the chat log. Each new chat line is placed at y = -m_LineY, and
	/// the offset then grows by that panel's height.
	/// </summary>
	private int								m_LineY         = 0;
	/// <summary>
	/// Raised by OnSkip. Every wait loop in the event coroutines checks it, so a skip ends pending
	/// waits on the next frame.
	/// </summary>
	private bool							m_Skip          = false;
	/// <summary>
	/// False means the scroll view still needs resetting to its origin; __Play clears it and the
	/// next Update performs the reset once.
	/// </summary>
	private bool							m_Init          = true;
	/// <summary>
	/// Most recent chat or chat tap-wait panel. While it is set, a tap completes its typewriter
	/// instead of the talk box's typewriter.
	/// </summary>
	private StageMovieChatPanel				m_StageMovieChatPanel       = null;
	/// <summary>
	/// Camera-motion state: set by FuncCameraPath and FuncCameraMove while they run and cleared to
	/// null when they end.
	/// </summary>
	private Transform						m_TraceCamera      = null;
	private Transform						m_CameraMoveBegin  = null;
	private Transform						m_CameraMoveEnd    = null;
	private float							m_CameraMoveT      = 0.0f;
	private Vector3							m_CameraMoveBeginPos = Vector3.zero;
	private Quaternion						m_CameraMoveBeginRot = Quaternion.identity;
	/// <summary>
	/// Parent of every object the movie creates: the demo copy, the unit and fairy clones, and
	/// world-anchored prefabs. It is destroyed at teardown.
	/// </summary>
	private GameObject						m_ObjectRoot       = null;
	private GameObject						m_ChatRoot         = null;
	private RealTimeFairyController         m_Fairy            = null;
	/// <summary>
	/// Skybox scale captured at setup, so a ModelScale event on the skybox is undone in
	/// _PlayFinish.
	/// </summary>
	private Vector3							m_StartSkyboxScale = Vector3.one;
	/// <summary>
	/// Last TapWait in playback order, including nested sub movies. Its wait uses the end-variant
	/// tap indicators.
	/// </summary>
	private MovieEvent						m_LastTapWait      = null;

	[SerializeField] private AutoTapSwitch _AutoTapSwitch;

	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened controller.
	/// </summary>
	public static StageMovieController instance { get; private set; }

	public bool Playing
	{
		get { return m_Playing; }
	}

	/// <summary>
	/// Puts the controller at its parent's origin and restarts the TimeProxy stopwatch used by
	/// StopWatch events.
	/// </summary>
	void Awake()
	{
		instance = this;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		TimeProxy.ResetStopWatch();
	}

	void OnDestroy()
	{
	}

	void EditorUpdate()
	{
	}

	/// <summary>
	/// Creates one child object per distinct sound name, holding a clip component that is preloaded
	/// and an event player that FuncPlaySE triggers. Null or empty names and names already present
	/// are ignored.
	/// </summary>
	private void AddSE(string filename)
	{
		if (string.IsNullOrEmpty(filename)) return;
		if (!m_SEs.ContainsKey(filename)) {
			GameObject go = new GameObject(filename);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			SEAudioClip sea = go.AddComponent<SEAudioClip>();
			sea.m_ClipName = filename;
			sea.PreLoad();
			EventSEAudio esa = go.AddComponent<EventSEAudio>();
			esa.treeD = false;
			m_SEs.Add(filename, esa);
		}
	}

	/// <summary>
	/// Same as AddSE, but the loaded clip name gets the prefix "Voice_". The dictionary key stays
	/// unprefixed, because FuncPlayVoice looks entries up by the bare event message.
	/// </summary>
	private void AddVoice(string filename)
	{
		if (string.IsNullOrEmpty(filename)) return;
		if (!m_Voices.ContainsKey(filename)) {
			GameObject go = new GameObject(filename);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			VoiceAudioClip vac = go.AddComponent<VoiceAudioClip>();
			vac.m_ClipName = "Voice_" + filename;
			vac.PreLoad();
			EventVoiceAudio vda = go.AddComponent<EventVoiceAudio>();
			vda.treeD = false;
			m_Voices.Add(filename, vda);
		}
	}

	/// <summary>
	/// Ends a movie. If a scene fade is already running, teardown happens at once; otherwise the
	/// screen fades out first and teardown runs in the fade's callback. finishBlackOut then turns
	/// on the mask camera, and finishFadeIn starts a fade-in.
	/// </summary>
	private void PlayFinish(bool finishFadeIn, bool finishBlackOut)
	{
		if(SceneFade.instance.isFading) {
			_PlayFinish();
			if(finishBlackOut) {
				m_MaskCamera.SetActive(true);
			}
			if(finishFadeIn) {
				SceneFade.instance.StartSceneWithFadeIn();
			}
		} else {
			SceneFade.instance.FadeOut(()=>{
				_PlayFinish();
				if(finishBlackOut) {
					m_MaskCamera.SetActive(true);
				}
				if(finishFadeIn) {
					SceneFade.instance.StartSceneWithFadeIn();
				}
			});
		}
	}

	/// <summary>
	/// Undoes everything __Play set up and restores the normal stage view. It stops all coroutines
	/// first, so no event coroutine can touch objects after they are destroyed; the next queued
	/// play then waits again in _Play until this teardown is over.
	/// </summary>
	private void _PlayFinish()
	{
		StopAllCoroutines();
		// The queued play is peeked, not dequeued, and starts while m_Playing is still true. Its
		// first pass in _Play therefore yields. It proceeds on a later frame once this method has
		// cleared m_Playing, and then removes itself from the queue.
		if (m_QueuedPlays.Count > 0) {
			StartCoroutine(m_QueuedPlays.Peek());
		}

		if (Map.instance != null && Map.instance.mstStage != null) {
			SoundManager.PlayBGM(Map.instance.mstStage.bgmId);
		}

		// With a live object root, prefabs (including those parented to the movie camera) are
		// moved under it, so the Destroy of the root below removes them too.
		if (m_ObjectRoot != null) {
			foreach (GameObject go in m_PrefabBag) {
				go.transform.parent = m_ObjectRoot.transform;
			}
		} else {
			foreach (GameObject go in m_PrefabBag) {
				UnityEngine.Object.Destroy(go);
			}
		}
		m_PrefabBag.Clear();

		foreach(KeyValuePair<string, EventSEAudio> kvp in m_SEs) {
			UnityEngine.Object.Destroy(kvp.Value.gameObject);
		}
		m_SEs.Clear();

		foreach(KeyValuePair<string, EventVoiceAudio> kvp in m_Voices) {
			UnityEngine.Object.Destroy(kvp.Value.gameObject);
		}
		m_Voices.Clear();

		// Undoes the zero time scale that __Play sets, then switches back from the movie cameras
		// to the stage cameras.
		Time.timeScale = 1.0f;
		m_MainCamera.SetActive(true);
		m_BGCamera.SetActive(true);
		m_MainUICamera.SetActive(true);
		m_BackCamera.SetActive(false);
		m_MovieCamera.SetActive(false);
		m_UIRoot.SetActive(false);
		m_ScrollBar.SetActive(false);
		m_ScrollView.gameObject.SetActive(false);

		if (m_ObjectRoot != null) {
			UnityEngine.Object.Destroy(m_ObjectRoot);
			m_ObjectRoot = null;
		}
		if (m_ChatRoot != null) {
			UnityEngine.Object.Destroy(m_ChatRoot);
			m_ChatRoot = null;
		}

		m_StageMovieChatPanel = null;
		m_Playing = false;
		m_DebugPlaying = false;
		m_LastTapWait = null;

		// Puts back the skybox scale saved at setup, then returns the map from realtime control.
		if (Map.instance.skyBox != null) {
			Map.instance.skyBox.transform.localScale = m_StartSkyboxScale;
		}

		Map.instance.StopRealTimeControl();
	}

	/// <summary>
	/// Example: while movie A plays, B and then C are requested, and both are enqueued. When A
	/// finishes, _PlayFinish starts B, and B dequeues itself once it begins. C starts when B
	/// finishes. The Count test keeps a new request from jumping ahead of queued ones.
	/// </summary>
	public void Play(StageMovie demo, float speed, bool debugPlay, bool finishFadeIn, bool finishBlackOut = false)
	{
		IEnumerator play = _Play(demo, speed, debugPlay, finishFadeIn, finishBlackOut);
		if (m_Playing || m_QueuedPlays.Count > 0) {
			m_QueuedPlays.Enqueue(play);
		} else {
			StartCoroutine(play);
		}
	}

	/// <summary>
	/// Coroutine that takes the play slot. It yields until the current movie has cleared m_Playing,
	/// then claims the slot and sets the speed before fading into __Play.
	/// </summary>
	private IEnumerator _Play(StageMovie demo, float speed, bool debugPlay, bool finishFadeIn, bool finishBlackOut)
	{
		while (m_Playing) {
			yield return null;
		}
		// Drops this play's own entry, which is at the head of the queue because _PlayFinish only
		// starts the head.
		if (m_QueuedPlays.Count > 0) {
			m_QueuedPlays.Dequeue();
		}

		m_Playing = true;
		m_DebugPlaying = debugPlay;
		m_PlaySpeedDef = speed;
		TimeProxy.speed = speed;
		// Build-up starts right away if a fade is already in progress; otherwise it starts after a
		// fade-out finishes.
		if(SceneFade.instance.isFading) {
			StartCoroutine(__Play(demo, finishFadeIn, finishBlackOut));
		} else {
			SceneFade.instance.FadeOut(()=>{
				StartCoroutine(__Play(demo, finishFadeIn, finishBlackOut));
			});
		}
	}

	/// <summary>
	/// Flattens the event tree depth first. SubMovie entries are replaced by their children and
	/// never added themselves. Used only to find resources to preload.
	/// </summary>
	private void GetAllElements(List<MovieEvent> elms, MovieEvent[] elements)
	{
		foreach (MovieEvent ev in elements) {
			if (ev.function == MovieEvent.Function.SubMovie) {
				GetAllElements(elms, ev.subMovie.elements);
			} else {
				elms.Add(ev);
			}
		}
	}
	/// <summary>
	/// Returns the TapWait that plays last. A later match, including one inside a later sub movie,
	/// overwrites an earlier one. Example: [TapWait a, SubMovie{TapWait b}, Talk] gives b, and a
	/// tree without TapWait gives null.
	/// </summary>
	private MovieEvent FindLastTapWait(MovieEvent[] elements)
	{
		MovieEvent mev = null;
		foreach (MovieEvent ev in elements) {
			if (ev.function == MovieEvent.Function.SubMovie) {
				MovieEvent _mev = FindLastTapWait(ev.subMovie.elements);
				if (_mev != null) {
					mev = _mev;
				}
			} else if (ev.function == MovieEvent.Function.TapWait) {
				mev = ev;
			}
		}
		return mev;
	}

	/// <summary>
	/// Sets every non-looping animation state to the default wrap mode, and leaves looping states
	/// as they are.
	/// </summary>
	private static void AnimetionStateInit(UnityEngine.Animation anim)
	{
		foreach (AnimationState s in anim) {
			if (s.wrapMode != WrapMode.Loop) {
				s.wrapMode = WrapMode.Default;
			}
		}
	}

	/// <summary>
	/// Builds the movie scene, runs it, then finishes. It begins with a fade-in and waits for any
	/// skill movie to end before touching the stage.
	/// </summary>
	private IEnumerator __Play(StageMovie _demo, bool finishFadeIn, bool finishBlackOut)
	{
		SceneFade.instance.StartSceneWithFadeIn();
		while (SkillMovieController.instance.Playing) {
			yield return null;
		}

		CommandModeController.instance.HideUnitStatusWindow();
		CommandModeController.instance.CloseUnitStatusWindow();

		Map.instance.StartRealTimeControl();
		if (Map.instance.skyBox != null) {
			m_StartSkyboxScale = Map.instance.skyBox.transform.localScale;
		}

		// The movie camera and its background camera start with the same field of view as the
		// stage camera, so the cut does not change framing.
		m_MovieCamera.GetComponent<Camera>().fieldOfView = m_MainCamera.GetComponent<Camera>().fieldOfView;
		m_MovieBGCamera.GetComponent<Camera>().fieldOfView = m_MainCamera.GetComponent<Camera>().fieldOfView;

		// Clears all dialogue UI, so text or a portrait from the previous movie cannot show.
		m_TapWaitU.SetActive(false);
		m_TapWaitD.SetActive(false);
		m_UITalk.SetActive(false);
		m_UITalkCaption.text = string.Empty;
		m_UITalkMessage.text = string.Empty;
		m_UITalkMessage.Reset();
		m_UITalkName.SetActive(false);
		m_UITalkNameCaption.text = string.Empty;
		m_UITalkNarration.SetActive(false);
		m_UITalkNarrationMessage.text = string.Empty;
		m_UITalkNarrationMessage.Reset();
		m_CharPicture.gameObject.SetActive(false);
		m_CharPicture.IconDataRef = null;
		m_CharPicture.IconData = IconManager.GetInstance().m_EmptyCard;

		m_ObjectRoot = new GameObject("ObjectRoot");
		m_ObjectRoot.transform.parent = transform;
		m_ObjectRoot.transform.localPosition = Vector3.zero;
		m_ObjectRoot.transform.localRotation = Quaternion.identity;
		m_ObjectRoot.transform.localScale = Vector3.one;

		// Events run on a copy of the asset, so changes made during play, such as animClipCache
		// and moved path objects, affect only the copy. In debug play, every StageMovie in the
		// copy is linked back to the source and to the copy.
		StageMovie demo = UnityEngine.Object.Instantiate(_demo.gameObject).GetComponent<StageMovie>();
		if (m_DebugPlaying) {
			StageMovie[] targets = demo.gameObject.GetComponentsInChildren<StageMovie>();
			for (int i = 0; i < targets.Length; ++i) {
				targets[i].DebugCopySource = _demo;
				targets[i].DebugPlayTarget = demo;
			}
		}
		demo.gameObject.name = _demo.gameObject.name;
		demo.transform.parent = m_ObjectRoot.transform;
		// Cameras inside the demo are disabled. Their transforms still serve as motion paths, but
		// only the controller's movie camera renders.
		Camera[] cameras = demo.GetComponentsInChildren<Camera>();
		foreach (Camera c in cameras) {
			c.enabled = false;
		}

		List<MovieEvent> elms = new List<MovieEvent>();
		GetAllElements(elms, demo.elements);
		// Preload pass over every nested event. Sounds are registered immediately. Animation clips
		// load one at a time: the coroutine yields until each callback stores the clip in
		// ev.animClipCache, using ev.value cast to int as the clip id.
		foreach (MovieEvent ev in elms) {
			if (ev.function == MovieEvent.Function.PlaySE) {
				AddSE(ev.message);
			} else if (ev.function == MovieEvent.Function.PlayVoice) {
				AddVoice(ev.message);
			} else if (ev.function == MovieEvent.Function.PlayAnimClip) {
				bool loadEnd = false;

				AnimClipManager.GetInstance().LoadAnimClip((int)ev.value, new AnimClipData.OnLoadAnimClip((AnimClipDataRef clipdata) => {
					ev.animClipCache = clipdata;
					loadEnd = true;
				}));

				while (!loadEnd) {
					yield return null;
				}
			}
		}
		m_LastTapWait = FindLastTapWait(demo.elements);

		// Freezes game time. From here on, movement uses TimeProxy.deltaTime, and cloned
		// animations and particles get realtime components so they still play.
		Time.timeScale = 0.0f;
		m_UIRoot.SetActive(true);
		m_BackCamera.SetActive(true);

		// The fairy is cloned only if the stage has one. The clone copies the original's world
		// pose into its local pose under the object root and stays hidden until a Visible event
		// for the fairy. Its controller copies the original's move speed.
		m_Fairy = null;
		if (GameController.instance.fairy != null) {
			GameObject go = ModelTool.CopyModel(GameController.instance.fairy.gameObject);
			NGUITools.SetLayer(go, LayerSettings.DEFAULT);
			go.transform.parent = m_ObjectRoot.transform;
			go.transform.localPosition = GameController.instance.fairy.gameObject.transform.position;
			go.transform.localRotation = GameController.instance.fairy.gameObject.transform.rotation;
			go.transform.localScale = GameController.instance.fairy.gameObject.transform.localScale;
			UnityEngine.Animation[] anims = go.GetComponentsInChildren<UnityEngine.Animation>();
			foreach (UnityEngine.Animation anim in anims) {
				anim.animatePhysics = false;
				AnimetionStateInit(anim);
				anim.gameObject.AddComponent<RealTimeAnimation>();
			}
			ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem p in ps) {
				p.gameObject.AddComponent<RealTimeParticle>();
			}
			go.SetActive(false);
			FairyController fc = GameController.instance.fairy.GetComponent<FairyController>();
			m_Fairy = go.AddComponent<RealTimeFairyController>();
			m_Fairy.moveSpeed = fc.moveSpeed;
		}

		// Clones every unit from both GetUnits calls into the bags, hidden until a Visible event
		// shows its category.
		m_PlayerUnitBag.Clear();
		m_NPCUnitBag.Clear();
		m_EnemyUnitBag.Clear();
		m_PrefabBag.Clear();
		List<UnitController> units = new List<UnitController>();
		units.AddRange(GameController.instance.GetUnits(true));
		units.AddRange(GameController.instance.GetUnits(false));
		foreach (UnitController uc in units) {
			UnitBag ub = new UnitBag();
			ub.unit = uc;
			ub.obj = ModelTool.CopyModel(uc.gameObject);
			// Only the first direct child tagged MainCamera is removed here. Any camera left
			// deeper in the clone is destroyed a few steps below.
			for (int i = 0; i < ub.obj.transform.childCount; ++i) {
				Transform child = ub.obj.transform.GetChild(i);
				if (string.Compare(child.gameObject.tag, "MainCamera") == 0) {
					UnityEngine.Object.Destroy(child.gameObject);
					break;
				}
			}
			NGUITools.SetLayer(ub.obj, LayerSettings.DEFAULT);
			ub.obj.transform.parent = m_ObjectRoot.transform;
			ub.obj.transform.localPosition = uc.gameObject.transform.position;
			ub.obj.transform.localRotation = uc.gameObject.transform.rotation;
			ub.obj.transform.localScale = uc.gameObject.transform.localScale;
			// The fairy clone follows the clone of the stage's leader.
			if (GameController.instance.leader == uc && m_Fairy != null) {
				m_Fairy.target = ub.obj.transform;
			}
			UnityEngine.Animation[] anims = ub.obj.GetComponentsInChildren<UnityEngine.Animation>();
			foreach (UnityEngine.Animation anim in anims) {
				anim.animatePhysics = false;
				AnimetionStateInit(anim);
				anim.gameObject.AddComponent<RealTimeAnimation>();
			}
			Camera[] unitCameras = ub.obj.GetComponentsInChildren<Camera>();
			foreach (Camera c in unitCameras) {
				UnityEngine.Object.Destroy(c.gameObject);
			}
			ub.obj.SetActive(false);
			// Enemy takes priority over NPC, and units that are neither go to the player bag.
			if (uc.isEnemy) {
				m_EnemyUnitBag.Add(ub);
			} else if (uc.isNpc) {
				m_NPCUnitBag.Add(ub);
			} else {
				m_PlayerUnitBag.Add(ub);
			}
		}

		// The movie camera takes the stage camera's local pose, then replaces the stage,
		// background and main UI cameras.
		m_MainFrame.SetActive(true);
		m_MovieCamera.transform.localPosition = m_MainCamera.transform.localPosition;
		m_MovieCamera.transform.localRotation = m_MainCamera.transform.localRotation;
		m_MovieCamera.transform.localScale = m_MainCamera.transform.localScale;
		m_MovieCamera.SetActive(true);
		m_MainCamera.SetActive(false);
		m_BGCamera.SetActive(false);
		m_MainUICamera.SetActive(false);

		// Fresh container for chat lines, parented to the scroll root, with the line offset reset
		// to the top.
		m_ChatRoot = new GameObject("ChatRoot");
		m_ChatRoot.transform.parent = m_ScrollRoot.transform;
		m_ChatRoot.transform.localPosition = Vector3.zero;
		m_ChatRoot.transform.localRotation = Quaternion.identity;
		m_ChatRoot.transform.localScale = Vector3.one;

		m_LineY = 0;
		m_ScrollBar.SetActive(true);
		m_ScrollView.gameObject.SetActive(true);
		m_Skip = false;
		// Update picks this up next frame and scrolls the view back to its origin.
		m_Init = false;

		TimeProxy.ResetStopWatch();
		// Events start with a restarted stopwatch. PlayFinish runs only after the whole event list
		// ends, whether it finishes or is skipped.
		yield return StartCoroutine(___Play(demo));

		PlayFinish(finishFadeIn, finishBlackOut);
	}

	/// <summary>
	/// Performs the one-shot scroll reset requested by __Play. Moving by minus the current local
	/// position puts the scroll view back at zero.
	/// </summary>
	void Update()
	{
		if(!m_Init) {
			m_Init = true;
			m_ScrollView.MoveRelative(m_ScrollView.transform.localPosition * -1.0f);
		}
	}

	/// <summary>
	/// Runs a movie's events in order, skipping disabled ones. Visual and sound events start as
	/// separate coroutines and overlap with what follows. Talk, narration, name plate, tap wait,
	/// chat, sub movie and stopwatch events block until done. After each event, ev.wait seconds of
	/// TimeProxy time pass; for example, wait 0.5 with 0.2-second frames yields at 0.5, 0.3 and
	/// 0.1, three frames. Skipping ends the loop, but started coroutines keep running until
	/// teardown stops them all.
	/// </summary>
	private IEnumerator ___Play(StageMovie demo)
	{
		int index = 0;
		while(index < demo.elements.Length && !m_Skip) {
			MovieEvent ev = demo.elements[index];
			if(ev.disable) {
				++index;
				continue;
			}

			// Reapplies the auto-tap switch settings before every event.
			AutoTapInit();

			switch (ev.function) {
			case MovieEvent.Function.Visible:
				StartCoroutine(FuncVisible(ev, true));
				break;
			case MovieEvent.Function.Forcus:
				StartCoroutine(FuncForcus(ev));
				break;
			case MovieEvent.Function.Turn:
				StartCoroutine(FuncTurn(ev));
				break;
			case MovieEvent.Function.Talk:
				yield return StartCoroutine(FuncTalk(ev));
				break;
			case MovieEvent.Function.Narration:
				yield return StartCoroutine(FuncNarration(ev));
				break;
			case MovieEvent.Function.NamePlate:
				yield return StartCoroutine(FuncNamePlate(ev));
				break;
			case MovieEvent.Function.TapWait:
				yield return StartCoroutine(FuncTapWait(ev, (ev == m_LastTapWait)));
				break;
			case MovieEvent.Function.CameraPath:
				StartCoroutine(FuncCameraPath(ev));
				break;
			case MovieEvent.Function.CameraMove:
				StartCoroutine(FuncCameraMove(ev));
				break;
			case MovieEvent.Function.CharPath:
				StartCoroutine(FuncCharPath(ev));
				break;
			case MovieEvent.Function.CharMove:
				StartCoroutine(FuncCharMove(ev));
				break;
			case MovieEvent.Function.CharStockMotion:
				StartCoroutine(FuncCharStockMotion(ev));
				break;
			case MovieEvent.Function.PlayAnimClip:
				StartCoroutine(FuncPlayAnimClip(ev));
				break;
			case MovieEvent.Function.CharShadow:
				StartCoroutine(FuncCharShadow(ev));
				break;
			case MovieEvent.Function.EditorPlaySpeed:
				StartCoroutine(FuncEditorPlaySpeed(ev));
				break;
			case MovieEvent.Function.EditorPlayPause:
				StartCoroutine(FuncEditorPlayPause(ev));
				break;
			case MovieEvent.Function.TalkReset:
				FuncTalkReset(ev);
				break;
			case MovieEvent.Function.Invisible:
				StartCoroutine(FuncVisible(ev, false));
				break;
			case MovieEvent.Function.FieldOfView:
				StartCoroutine(FuncFieldOfView(ev));
				break;
			case MovieEvent.Function.ModelScale:
				StartCoroutine(FuncModelScale(ev));
				break;
			case MovieEvent.Function.Chat:
				yield return StartCoroutine(FuncChat(ev));
				break;
			case MovieEvent.Function.ChatNarration:
				yield return StartCoroutine(FuncChatNarration(ev));
				break;
			case MovieEvent.Function.ChatReset:
				FuncChatReset(ev);
				break;
			case MovieEvent.Function.BGFieldOfView:
				StartCoroutine(FuncBGFieldOfView(ev));
				break;
			case MovieEvent.Function.PlayBGM:
				StartCoroutine(FuncPlayBGM(ev));
				break;
			case MovieEvent.Function.PlaySE:
				StartCoroutine(FuncPlaySE(ev));
				break;
			case MovieEvent.Function.PlayVoice:
				StartCoroutine(FuncPlayVoice(ev));
				break;
			case MovieEvent.Function.PrefabCreate:
				StartCoroutine(FuncPrefabCreate(ev));
				break;
			case MovieEvent.Function.PrefabMotion:
				StartCoroutine(FuncPrefabMotion(ev));
				break;
			case MovieEvent.Function.SubMovie:
				// Nested movies run recursively with the same skip flag. The SubMovie entry's own
				// wait is applied once, after all nested events.
				yield return StartCoroutine(___Play(ev.subMovie));
				break;
			// Holds until the stopwatch, restarted in __Play, reaches ev.duration. A value of zero
			// restarts it, so the next StopWatch event measures from here. A nonzero value keeps
			// the stopwatch counting from the earlier start.
			case MovieEvent.Function.StopWatch:
				while (TimeProxy.stopWatch < ev.duration && !m_Skip) {
					yield return null;
				}
				if (ev.value == 0.0f) {
					TimeProxy.ResetStopWatch();
				}
				break;
			}

			if(0.0f < ev.wait) {
				for(float seconds = ev.wait; 0.0f < seconds && !m_Skip; seconds -= TimeProxy.deltaTime) {
					yield return null;
				}
			}

			++index;
		}
	}

	/// <summary>
	/// Shows or hides a whole category of clones at once. Shown units snap to their idle clip with
	/// no blend. An unknown target uses an empty list, so only the fairy branch below can act. The
	/// fairy's follow behaviour is switched on and off along with its visibility.
	/// </summary>
	private IEnumerator FuncVisible(MovieEvent ev, bool visible)
	{
		List<UnitBag> unitBag;
		switch (ev.visibleTarget) {
		case MovieEvent.VisibleTarget.Player:
			unitBag = m_PlayerUnitBag;
			break;
		case MovieEvent.VisibleTarget.NPC:
			unitBag = m_NPCUnitBag;
			break;
		case MovieEvent.VisibleTarget.Enemy:
			unitBag = m_EnemyUnitBag;
			break;
		default:
			unitBag = new List<UnitBag>();
			break;
		}
		for (int i = 0, end = unitBag.Count; i < end; ++i) {
			UnitBag ub = unitBag[i];
			if (visible) {
				ub.obj.SetActive(true);
				foreach (RealTimeAnimation anim in ub.obj.GetComponentsInChildren<RealTimeAnimation>()) {
					anim.CrossFade(Util.ClipName(ub.unit.normalMotion.idle), 0.0f);
				}
			} else {
				ub.obj.SetActive(false);
			}
		}

		if (ev.visibleTarget == MovieEvent.VisibleTarget.Fairy && m_Fairy != null) {
			if (visible) {
				m_Fairy.gameObject.SetActive(true);
				m_Fairy.trace = true;
			} else {
				m_Fairy.gameObject.SetActive(false);
				m_Fairy.trace = false;
			}
		}
		yield return null;
	}
	/// <summary>
	/// Animates the movie camera's field of view from its current value to ev.value over
	/// ev.duration. Uniform is linear, SlowDown is 2t - t², and SpeedUp is t². Example: from 60 to
	/// 30 over 1 s with SlowDown, at 0.5 s t = 0.75, giving 60·0.25 + 30·0.75 = 37.5. Durations of
	/// 0.01 or less jump straight to the target, and the final line sets the exact target.
	/// </summary>
	private IEnumerator FuncFieldOfView(MovieEvent ev)
	{
		float beginFOV = m_MovieCamera.GetComponent<Camera>().fieldOfView;
		if(0.01f < ev.duration) {
			float tm = 0.0f;
			for(;;) {
				tm += TimeProxy.deltaTime;
				float t = Mathf.Min(tm / ev.duration, 1.0f);
				switch (ev.speedcurve) {
				case MovieEvent.SpeedCurve.Uniform:
					t = t;
					break;
				case MovieEvent.SpeedCurve.SlowDown:
					t = t * 2.0f - t * t;
					break;
				case MovieEvent.SpeedCurve.SpeedUp:
					t = t * t;
					break;
				}
				m_MovieCamera.GetComponent<Camera>().fieldOfView = beginFOV * (1.0f - t) + ev.value * t;
				// t is clamped to 1 first, so the loop ends on the first frame where the elapsed
				// time reaches ev.duration.
				if(0.99999f < t) {
					break;
				}
				yield return null;
			}
		}
		m_MovieCamera.GetComponent<Camera>().fieldOfView = ev.value;
		yield return null;
	}
	/// <summary>
	/// Same interpolation as FuncFieldOfView, applied to the background movie camera.
	/// </summary>
	private IEnumerator FuncBGFieldOfView(MovieEvent ev)
	{
		float beginFOV = m_MovieBGCamera.GetComponent<Camera>().fieldOfView;
		if(0.01f < ev.duration) {
			float tm = 0.0f;
			for(;;) {
				tm += TimeProxy.deltaTime;
				float t = Mathf.Min(tm / ev.duration, 1.0f);
				switch (ev.speedcurve) {
				case MovieEvent.SpeedCurve.Uniform:
					t = t;
					break;
				case MovieEvent.SpeedCurve.SlowDown:
					t = t * 2.0f - t * t;
					break;
				case MovieEvent.SpeedCurve.SpeedUp:
					t = t * t;
					break;
				}
				m_MovieBGCamera.GetComponent<Camera>().fieldOfView = beginFOV * (1.0f - t) + ev.value * t;
				if(0.99999f < t) {
					break;
				}
				yield return null;
			}
		}
		m_MovieBGCamera.GetComponent<Camera>().fieldOfView = ev.value;
		yield return null;
	}

	/// <summary>
	/// A non-negative id plays that BGM. A negative id falls back to the stage's own BGM, or to
	/// BGM_NULL when no stage data is loaded.
	/// </summary>
	private IEnumerator FuncPlayBGM(MovieEvent ev)
	{
		if (0 <= ev.id) {
			SoundManager.PlayBGM(ev.id);
		} else if (Map.instance != null && Map.instance.mstStage != null) {
			SoundManager.PlayBGM(Map.instance.mstStage.bgmId);
		} else {
			SoundManager.PlayBGM(SoundManager.BGM_NULL);
		}
		yield return null;
	}

	/// <summary>
	/// Only names registered during preload can play; other names are ignored.
	/// </summary>
	private IEnumerator FuncPlaySE(MovieEvent ev)
	{
		if (m_SEs.ContainsKey(ev.message)) {
			m_SEs[ev.message].RequestPlaySE();
		}
		yield return null;
	}

	private IEnumerator FuncPlayVoice(MovieEvent ev)
	{
		if (m_Voices.ContainsKey(ev.message)) {
			m_Voices[ev.message].RequestPlayVoice();
		}
		yield return null;
	}

	/// <summary>
	/// Spawns ev.prefab and tags it with ev.id so that later PrefabMotion events can find it. A
	/// Camera anchor parents it to the movie camera so it moves with the view; otherwise it goes
	/// under the object root. The motionPath object's local pose, if set, becomes its starting
	/// pose. Realtime components let it animate while time is stopped.
	/// </summary>
	private IEnumerator FuncPrefabCreate(MovieEvent ev)
	{
		if(ev.prefab != null) {
			GameObject go = UnityEngine.Object.Instantiate(ev.prefab);
			if(go != null) {
				m_PrefabBag.Add(go);
				StageMovieTag smt = go.AddComponent<StageMovieTag>();
				smt.ObjectId = ev.id;
				if (ev.prefabAnchor == MovieEvent.PrefabAnchor.Camera) {
					go.transform.parent = m_MovieCamera.transform;
				} else {
					go.transform.parent = m_ObjectRoot.transform;
				}
				if (ev.motionPath != null) {
					go.transform.localPosition = ev.motionPath.transform.localPosition;
					go.transform.localRotation = ev.motionPath.transform.localRotation;
					go.transform.localScale = ev.motionPath.transform.localScale;
				} else {
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					go.transform.localScale = Vector3.one;
				}
				UnityEngine.Animation[] anims = go.GetComponentsInChildren<UnityEngine.Animation>();
				foreach (UnityEngine.Animation anim in anims) {
					anim.animatePhysics = false;
					anim.gameObject.AddComponent<RealTimeAnimation>();
				}
				ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem p in ps) {
					p.gameObject.AddComponent<RealTimeParticle>();
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Finds every StageMovieTag in the scene with a matching id. It activates each tag's injection
	/// object and adds realtime components where missing, so repeated events do not stack
	/// duplicates. It then plays the clip named by ev.message with no blend.
	/// </summary>
	private IEnumerator FuncPrefabMotion(MovieEvent ev)
	{
		StageMovieTag[] smts = UnityEngine.Object.FindObjectsOfType<StageMovieTag>();
		foreach (StageMovieTag smt in smts) {
			if (smt.ObjectId == ev.id) {
				if (smt.m_Injection != null) {
					smt.m_Injection.SetActive(true);
					UnityEngine.Animation[] anims = smt.m_Injection.GetComponentsInChildren<UnityEngine.Animation>();
					foreach (UnityEngine.Animation anim in anims) {
						anim.animatePhysics = false;
						if (anim.gameObject.GetComponent<RealTimeAnimation>() == null) {
							anim.gameObject.AddComponent<RealTimeAnimation>();
						}
					}
					ParticleSystem[] ps = smt.m_Injection.GetComponentsInChildren<ParticleSystem>();
					foreach (ParticleSystem p in ps) {
						if (p.gameObject.GetComponent<RealTimeParticle>() == null) {
							p.gameObject.AddComponent<RealTimeParticle>();
						}
					}
				}
				foreach (RealTimeAnimation anim in smt.gameObject.GetComponentsInChildren<RealTimeAnimation>()) {
					anim.CrossFade(ev.message, 0.0f);
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Scales a player clone (by index), an NPC or enemy clone (by entry id), or the map skybox
	/// toward ev.vector, using the same curves as FuncFieldOfView. A target that does not resolve
	/// makes the event do nothing.
	/// </summary>
	private IEnumerator FuncModelScale(MovieEvent ev)
	{
		UnitBag ub = null;
		GameObject go = null;
		switch(ev.scaleTarget) {
		case MovieEvent.ScaleTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.ScaleTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.ScaleTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.ScaleTarget.SkyBox:
			if (Map.instance.skyBox != null) {
				go = Map.instance.skyBox;
			}
			break;
		}
		if(go != null) {
			Vector3 beginScale = go.transform.localScale;
			if(0.01f < ev.duration) {
				float tm = 0.0f;
				for(;;) {
					tm += TimeProxy.deltaTime;
					float t = Mathf.Min(tm / ev.duration, 1.0f);
					switch (ev.speedcurve) {
					case MovieEvent.SpeedCurve.Uniform:
						t = t;
						break;
					case MovieEvent.SpeedCurve.SlowDown:
						t = t * 2.0f - t * t;
						break;
					case MovieEvent.SpeedCurve.SpeedUp:
						t = t * t;
						break;
					}
					go.transform.localScale = Vector3.Lerp(beginScale, ev.vector, t);
					if(0.99999f < t) {
						break;
					}
					yield return null;
				}
			}
			go.transform.localScale = ev.vector;
			yield return null;
		}
	}

	/// <summary>
	/// Moves the camera toward a point 1 unit above the unit, pulled back ev.value units along the
	/// camera's current forward direction, so the unit is framed at that distance. The curve remaps
	/// t to s = 2t - 1, then 2s - |s|·s, then back to 0..1, which eases in and out. Example: t =
	/// 0.25 gives s = -0.5, then -0.75, then 0.125; t = 0.75 gives 0.875.
	/// </summary>
	private IEnumerator FuncForcus(MovieEvent ev)
	{
		UnitBag ub = null;
		switch(ev.unitTarget) {
		case MovieEvent.UnitTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			break;
		case MovieEvent.UnitTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		case MovieEvent.UnitTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		}
		if(ub != null) {
			Vector3 endPos = (ub.obj.transform.position + new Vector3(0.0f, 1.0f, 0.0f) - (m_MovieCamera.transform.forward * ev.value));
			Vector3 beginPos = m_MovieCamera.transform.position;
			if(0.01f < ev.duration) {
				float tm = 0.0f;
				for(;;) {
					tm += TimeProxy.deltaTime;
					float t = Mathf.Min(tm / ev.duration, 1.0f);
					t = t * 2.0f - 1.0f;
					t = t * 2.0f - Mathf.Abs(t) * t;
					t = t * 0.5f + 0.5f;
					Vector3 pos = Vector3.Lerp(beginPos, endPos, t);
					m_MovieCamera.transform.localPosition = pos;
					if(0.99999f < t) {
						break;
					}
					yield return null;
				}
			}
			m_MovieCamera.transform.localPosition = endPos;
			yield return null;
		}
	}
	/// <summary>
	/// Turns the unit to an absolute yaw of ev.value degrees about world up, with the same
	/// ease-in-out as FuncForcus. For turns longer than 0.01 s, the jump clip plays during the turn
	/// and idle returns after it. Shorter turns snap with no clip change.
	/// </summary>
	private IEnumerator FuncTurn(MovieEvent ev)
	{
		UnitBag ub = null;
		switch(ev.unitTarget) {
		case MovieEvent.UnitTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			break;
		case MovieEvent.UnitTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		case MovieEvent.UnitTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		}
		if (ub != null) {
			Quaternion endDir   = Quaternion.AngleAxis(ev.value, Vector3.up);
			Quaternion beginDir = ub.obj.transform.rotation;
			if(0.01f < ev.duration) {
				foreach (RealTimeAnimation anim in ub.obj.GetComponentsInChildren<RealTimeAnimation>()) {
					anim.CrossFade(Util.ClipName(ub.unit.normalMotion.jump), 0.3f);
				}
				float tm = 0.0f;
				for(;;) {
					tm += TimeProxy.deltaTime;
					float t = Mathf.Min(tm / ev.duration, 1.0f);
					t = t * 2.0f - 1.0f;
					t = t * 2.0f - Mathf.Abs(t) * t;
					t = t * 0.5f + 0.5f;
					ub.obj.transform.localRotation = Quaternion.Lerp(beginDir, endDir, t);
					if(0.99999f < t) {
						break;
					}
					yield return null;
				}
				foreach (RealTimeAnimation anim in ub.obj.GetComponentsInChildren<RealTimeAnimation>()) {
					anim.CrossFade(Util.ClipName(ub.unit.normalMotion.idle), 0.3f);
				}
			}
			ub.obj.transform.localRotation = endDir;
			yield return null;
		}
	}
	/// <summary>
	/// Shows a speaker line. The name comes from a clone's master data, or, with the UnitID target,
	/// straight from the master table without any clone. An empty message shows only the name
	/// plate; otherwise the talk box types out the filtered text. If no master entry resolves,
	/// nothing is shown and the event ends at once.
	/// </summary>
	private IEnumerator FuncTalk(MovieEvent ev)
	{
		MstUnit.Param mstUnit = null;
		UnitBag ub = null;
		switch(ev.talkTarget) {
		case MovieEvent.TalkTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			if(ub != null) {
				mstUnit = ub.unit.mstUnit;
			}
			break;
		case MovieEvent.TalkTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			if(ub != null) {
				mstUnit = ub.unit.mstUnit;
			}
			break;
		case MovieEvent.TalkTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			if(ub != null) {
				mstUnit = ub.unit.mstUnit;
			}
			break;
		case MovieEvent.TalkTarget.UnitID:
			if (MstUnit.instance != null) {
				mstUnit = MstUnit.instance.Search(ev.id);
			}
			break;
		}
		if(mstUnit != null) {
			if(string.IsNullOrEmpty(ev.message)) {
				m_UITalk.SetActive(false);
				m_UITalkName.SetActive(true);
				TweenAlpha tween = TweenAlpha.Begin(m_UITalkName, 0.125f, 1.0f);
				tween.value = tween.from = 0.0f;
				tween.ignoreTimeScale = true;
				m_UITalkNameCaption.text = mstUnit.name;
				m_UITalkNarration.SetActive(false);
			} else {
				m_UITalk.SetActive(true);
				TweenAlpha tween = TweenAlpha.Begin(m_UITalk, 0.125f, 1.0f);
				tween.value = tween.from = 0.0f;
				tween.ignoreTimeScale = true;
				m_UITalkCaption.text = mstUnit.name;
				m_UITalkMessage.text = MovieTextFilter.PreFilter(ev.message);
				m_UITalkMessage.Reset();
				m_UITalkName.SetActive(false);
				m_UITalkNarration.SetActive(false);
			}
			// A value of zero loads the speaker's full portrait; any other value hides it. Either
			// way the empty card is set first, so a stale image never flashes.
			if(ev.value == 0.0f) {
				m_CharPicture.gameObject.SetActive(true);
				m_CharPicture.IconDataRef = null;
				m_CharPicture.IconData = IconManager.GetInstance().m_EmptyCard;
				// The portrait asset uses the unit's model id, or its own id when the model is 0.
				IconManager.GetInstance().LoadFull(ResourceNames.ModelFull(mstUnit.model != 0 ? mstUnit.model : mstUnit.id), string.Empty, OnLoadChar);
			} else {
				m_CharPicture.gameObject.SetActive(false);
				m_CharPicture.IconDataRef = null;
				m_CharPicture.IconData = IconManager.GetInstance().m_EmptyCard;
			}
			// Blocks until the text finishes typing, either on its own or when a tap completes it,
			// or until a skip.
			while (!m_UITalkMessage.isComplete && !m_Skip) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Callback for the portrait load. The portrait is fixed at 570 high with width from the image
	/// aspect; for example, aspect 0.8 gives width 456. Its position puts the image's marked center
	/// on the face pivot. It starts 1000 units to the right and springs in on unscaled time.
	/// </summary>
	private void OnLoadChar(IconDataRef icon)
	{
		if (icon != null) {
			m_CharPicture.IconDataRef = icon;
			m_CharPicture.width  = Mathf.RoundToInt(570 * icon.Data.ImageAspect);
			m_CharPicture.height = 570;

			Vector3 endPos   =  new Vector3(m_CharFacePivot.transform.localPosition.x + m_CharPicture.width * (0.5f-icon.Data.ImageCenter.x), m_CharFacePivot.transform.localPosition.y + m_CharPicture.height * (0.5f-icon.Data.ImageCenter.y), 0.0f);
			m_CharPicture.transform.localPosition = endPos + new Vector3(1000.0f,0.0f,0.0f);
			SpringPosition sp = SpringPosition.Begin(m_CharPicture.gameObject, endPos, 15.0f);
			sp.ignoreTimeScale = true;
		}
	}

	/// <summary>
	/// Switches to the narration box, types the filtered text, hides the portrait, and blocks until
	/// typing completes or a skip.
	/// </summary>
	private IEnumerator FuncNarration(MovieEvent ev)
	{
		m_UITalk.SetActive(false);
		m_UITalkName.SetActive(false);
		m_UITalkNarration.SetActive(true);
		TweenAlpha tween = TweenAlpha.Begin(m_UITalkNarration, 0.125f, 1.0f);
		tween.value = tween.from = 0.0f;
		tween.ignoreTimeScale = true;
		m_UITalkNarrationMessage.text = MovieTextFilter.PreFilter(ev.message);
		m_UITalkNarrationMessage.Reset();
		m_CharPicture.gameObject.SetActive(false);
		m_CharPicture.IconDataRef = null;
		m_CharPicture.IconData = IconManager.GetInstance().m_EmptyCard;
		while (!m_UITalkNarrationMessage.isComplete && !m_Skip) {
			yield return null;
		}
	}
	/// <summary>
	/// Shows only the name plate, with the filtered message as its caption, and hides the portrait.
	/// </summary>
	private IEnumerator FuncNamePlate(MovieEvent ev)
	{
		m_UITalk.SetActive(false);
		m_UITalkName.SetActive(true);
		TweenAlpha tween = TweenAlpha.Begin(m_UITalkName, 0.125f, 1.0f);
		tween.value = tween.from = 0.0f;
		tween.ignoreTimeScale = true;
		m_UITalkNameCaption.text = MovieTextFilter.PreFilter(ev.message);
		m_UITalkNarration.SetActive(false);
		m_CharPicture.gameObject.SetActive(false);
		m_CharPicture.IconDataRef = null;
		m_CharPicture.IconData = IconManager.GetInstance().m_EmptyCard;
		while (!m_UITalkNarrationMessage.isComplete && !m_Skip) {
			yield return null;
		}
	}
	/// <summary>
	/// Hides and empties every dialogue element, including both typewriters and the portrait.
	/// </summary>
	private void FuncTalkReset(MovieEvent ev)
	{
		m_UITalk.SetActive(false);
		m_UITalkCaption.text = string.Empty;
		m_UITalkMessage.text = string.Empty;
		m_UITalkMessage.Reset();
		m_UITalkName.SetActive(false);
		m_UITalkNameCaption.text = string.Empty;
		m_UITalkNarration.SetActive(false);
		m_UITalkNarrationMessage.text = string.Empty;
		m_UITalkNarrationMessage.Reset();
		m_CharPicture.gameObject.SetActive(false);
		m_CharPicture.IconDataRef = null;
		m_CharPicture.IconData = IconManager.GetInstance().m_EmptyCard;
	}
	/// <summary>
	/// Waits for a tap. With an empty chat log, a fixed indicator appears: the lower one while the
	/// talk or narration box is shown, the upper one otherwise, and the end variants for the last
	/// tap wait. With chat lines present, a tap-wait panel is added at the bottom of the log
	/// instead, and it becomes the panel that taps complete.
	/// </summary>
	private IEnumerator FuncTapWait(MovieEvent ev, bool last)
	{
		if (m_ChatRoot.transform.childCount == 0) {
			if (m_UITalk.activeSelf || m_UITalkNarration.activeSelf) {
				(last ? m_TapWaitDE : m_TapWaitD).SetActive(true);
			} else {
				(last ? m_TapWaitUE : m_TapWaitU).SetActive(true);
			}
			m_Tap = false;
			while(!m_Tap && !m_Skip) {
				yield return null;
			}
			(last ? m_TapWaitUE : m_TapWaitU).SetActive(false);
			(last ? m_TapWaitDE : m_TapWaitD).SetActive(false);
		} else {
			GameObject go;
			if (last) {
				go = Util.Instantiate(m_TapWaitPrefbE, m_ChatRoot.transform);
			} else {
				go = Util.Instantiate(m_TapWaitPrefb, m_ChatRoot.transform);
			}
			// Placed at the next line position. m_LineY is not advanced, so a following chat line
			// takes the same slot.
			go.transform.localPosition = new Vector3(0.0f, -m_LineY, 0.0f);
			m_StageMovieChatPanel = go.GetComponent<StageMovieChatPanel>();
			m_StageMovieChatPanel.TweenAlphas();
			m_StageMovieChatPanel.m_MessageTarget = gameObject;
			// One frame passes before the panel's bounds are measured.
			yield return null;
			Bounds wB               = m_StageMovieChatPanel.GetBounds();
			Vector3 vBottomLeft     = m_UICamera.WorldToViewportPoint(wB.min);
			// When the panel's bottom falls below the UI camera's viewport, the difference between
			// that bottom and the viewport's bottom edge is converted to scroll-view local space
			// and scrolled by, so the panel ends exactly at the lower edge.
			if (vBottomLeft.y < 0) {        
				Vector3 wClip           = m_UICamera.ViewportToWorldPoint (new Vector3(vBottomLeft.x, 0.0f, vBottomLeft.z));
				Matrix4x4 wToL          = m_ScrollView.transform.worldToLocalMatrix;
				Vector3 lSrc            = wToL.MultiplyPoint(wB.min);
				Vector3 lDst            = m_ScrollView.transform.worldToLocalMatrix.MultiplyPoint(wClip);
				m_ScrollView.MoveRelative(new Vector3(0.0f, lDst.y - lSrc.y, 0.0f));
			}
			m_Tap = false;
			while (!m_Tap && !m_Skip) {
				yield return null;
			}
			m_StageMovieChatPanel.Close();
		}
	}

	/// <summary>
	/// Drives the movie camera from an authored path object. Each frame it sets every enabled
	/// animation state on the path to the elapsed time, then copies the path's local pose to the
	/// camera. The do-while copies at least once, even with zero duration, and the states are
	/// finally set to ev.duration before a last copy.
	/// </summary>
	private IEnumerator FuncCameraPath(MovieEvent ev)
	{
		GameObject cam = ev.motionPath;
		UnityEngine.Animation anm = (cam != null) ? cam.GetComponentInChildren<UnityEngine.Animation>() : null;
		if (cam != null) {
			m_TraceCamera = cam.transform;
			float t = 0.0f;
			do {
				if (anm != null) {
					foreach (AnimationState st in anm) {
						if (st.enabled) {
							st.time = t;
						}
					}
				}
				m_MovieCamera.transform.localPosition = cam.transform.localPosition;
				m_MovieCamera.transform.localRotation = cam.transform.localRotation;
				yield return null;
				t += TimeProxy.deltaTime;
			} while (t < ev.duration);
			if (anm != null) {
				foreach (AnimationState st in anm) {
					if (st.enabled) {
						st.time = ev.duration;
					}
				}
			}
			m_MovieCamera.transform.localPosition = cam.transform.localPosition;
			m_MovieCamera.transform.localRotation = cam.transform.localRotation;
			m_TraceCamera = null;
			yield return null;
		}
	}

	/// <summary>
	/// Moves the camera from its current world pose to the target's, or from ev.motionPathBegin
	/// when that is set, using the same curves as FuncFieldOfView and Quaternion.Lerp for rotation.
	/// Short durations jump to the target. m_CameraMoveT holds the current curve value while the
	/// move runs.
	/// </summary>
	private IEnumerator FuncCameraMove(MovieEvent ev)
	{
		GameObject cam = ev.motionPath;
		if (cam != null) {
			m_CameraMoveEnd = cam.transform;
			if (ev.motionPathBegin != null) {
				m_CameraMoveBegin = ev.motionPathBegin.transform;
			}
			Vector3 beginPos = m_MovieCamera.transform.position;
			Quaternion beginRot = m_MovieCamera.transform.rotation;
			m_CameraMoveT = 0.0f;
			m_CameraMoveBeginPos = beginPos;
			m_CameraMoveBeginRot = beginRot;
			if (0.01f < ev.duration) {
				float tm = 0.0f;
				for (;;) {
					tm += TimeProxy.deltaTime;
					float t = Mathf.Min(tm / ev.duration, 1.0f);
					switch (ev.speedcurve) {
					case MovieEvent.SpeedCurve.Uniform:
						t = t;
						break;
					case MovieEvent.SpeedCurve.SlowDown:
						t = t * 2.0f - t * t;
						break;
					case MovieEvent.SpeedCurve.SpeedUp:
						t = t * t;
						break;
					}
					m_CameraMoveT = t;
					Vector3 pos;
					Quaternion rot;
					if(ev.motionPathBegin != null) {
						pos = Vector3.Lerp(ev.motionPathBegin.transform.position, cam.transform.position, t);
						rot = Quaternion.Lerp(ev.motionPathBegin.transform.rotation, cam.transform.rotation, t);
					} else {
						pos = Vector3.Lerp(beginPos, cam.transform.position, t);
						rot = Quaternion.Lerp(beginRot, cam.transform.rotation, t);
					}
					m_MovieCamera.transform.localPosition = pos;
					m_MovieCamera.transform.localRotation = rot;
					if (0.99999f < t) {
						break;
					}
					yield return null;
				}
			}
			m_MovieCamera.transform.localPosition = cam.transform.position;
			m_MovieCamera.transform.localRotation = cam.transform.rotation;
			m_CameraMoveEnd = null;
			m_CameraMoveBegin = null;
			yield return null;
		}
	}

	/// <summary>
	/// Same path sampling as FuncCameraPath, applied to a unit clone or the fairy. The fairy's
	/// follow behaviour is turned off first, so it keeps to the path.
	/// </summary>
	private IEnumerator FuncCharPath(MovieEvent ev)
	{
		UnitBag ub = null;
		GameObject go = null;
		switch (ev.visibleTarget) {
		case MovieEvent.VisibleTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.Fairy:
			if (m_Fairy != null) {
				m_Fairy.trace = false;
				go = m_Fairy.gameObject;
			}
			break;
		}
		if (go != null) {
			GameObject cam = ev.motionPath;
			UnityEngine.Animation anm = (cam != null) ? cam.GetComponentInChildren<UnityEngine.Animation>() : null;
			if (cam != null) {
				float t = 0.0f;
				do {
					if (anm != null) {
						foreach (AnimationState st in anm) {
							if (st.enabled) {
								st.time = t;
							}
						}
					}
					go.transform.localPosition = cam.transform.localPosition;
					go.transform.localRotation = cam.transform.localRotation;
					yield return null;
					t += TimeProxy.deltaTime;
				} while (t < ev.duration);
				if (anm != null) {
					foreach (AnimationState st in anm) {
						if (st.enabled) {
							st.time = ev.duration;
						}
					}
				}
				go.transform.localPosition = cam.transform.localPosition;
				go.transform.localRotation = cam.transform.localRotation;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Same interpolation as FuncCameraMove, applied to a unit clone or the fairy (with its follow
	/// turned off), ending on the target's world pose.
	/// </summary>
	private IEnumerator FuncCharMove(MovieEvent ev)
	{
		UnitBag ub = null;
		GameObject go = null;
		switch (ev.visibleTarget) {
		case MovieEvent.VisibleTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.Fairy:
			if (m_Fairy != null) {
				m_Fairy.trace = false;
				go = m_Fairy.gameObject;
			}
			break;
		}
		if (go != null) {
			GameObject cam = ev.motionPath;
			if (cam != null) {
				Vector3 beginPos = go.transform.position;
				Quaternion beginRot = go.transform.rotation;
				if (0.01f < ev.duration) {
					float tm = 0.0f;
					for (;;) {
						tm += TimeProxy.deltaTime;
						float t = Mathf.Min(tm / ev.duration, 1.0f);
						switch (ev.speedcurve) {
						case MovieEvent.SpeedCurve.Uniform:
							t = t;
							break;
						case MovieEvent.SpeedCurve.SlowDown:
							t = t * 2.0f - t * t;
							break;
						case MovieEvent.SpeedCurve.SpeedUp:
							t = t * t;
							break;
						}
						Vector3 pos;
						Quaternion rot;
						if(ev.motionPathBegin != null) {
							pos = Vector3.Lerp(ev.motionPathBegin.transform.position, cam.transform.position, t);
							rot = Quaternion.Lerp(ev.motionPathBegin.transform.rotation, cam.transform.rotation, t);
						} else {
							pos = Vector3.Lerp(beginPos, cam.transform.position, t);
							rot = Quaternion.Lerp(beginRot, cam.transform.rotation, t);
						}
						go.transform.localPosition = pos;
						go.transform.localRotation = rot;
						if (0.99999f < t) {
							break;
						}
						yield return null;
					}
				}
				go.transform.localPosition = cam.transform.position;
				go.transform.localRotation = cam.transform.rotation;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Crossfades the clone to one of its unit's stock clips, using ev.duration as the blend time.
	/// A missing clip leaves the animation unchanged. Attack and AttackIdle use only the first
	/// attack entry, and IdleRelax falls back to idle when the unit has no relax clip.
	/// </summary>
	private IEnumerator FuncCharStockMotion(MovieEvent ev)
	{
		UnitBag ub = null;
		switch(ev.unitTarget) {
		case MovieEvent.UnitTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			break;
		case MovieEvent.UnitTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		case MovieEvent.UnitTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		}
		if(ub != null) {
			foreach (RealTimeAnimation anim in ub.obj.GetComponentsInChildren<RealTimeAnimation>()) {
				switch (ev.stockMotion) {
				case MovieEvent.StockMotion.Idle:
					if (ub.unit.normalMotion.idle != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.idle), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Run:
					if (ub.unit.normalMotion.run != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.run), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Dead:
					if (ub.unit.normalMotion.dead != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.dead), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Attack:
					if(ub.unit.attackMotion.attack != null && 1 <= ub.unit.attackMotion.attack.Length && ub.unit.attackMotion.attack[0].clip != null) {
						anim.CrossFade(Util.ClipName(ub.unit.attackMotion.attack[0].clip), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.AttackIdle:
					if(ub.unit.attackMotion.attack != null && 1 <= ub.unit.attackMotion.attack.Length && ub.unit.attackMotion.attack[0].idle != null) {
						anim.CrossFade(Util.ClipName(ub.unit.attackMotion.attack[0].idle), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Skill:
					if(ub.unit.skillMotion.skill.clip != null) {
						anim.CrossFade(Util.ClipName(ub.unit.skillMotion.skill.clip), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.SkillCutin:
					if(ub.unit.skillMotion.skillCutin.clip != null) {
						anim.CrossFade(Util.ClipName(ub.unit.skillMotion.skillCutin.clip), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Knockback:
					if (ub.unit.normalMotion.knockback != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.knockback), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Rolling:
					if (ub.unit.normalMotion.rolling != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.rolling), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Enter:
					if (ub.unit.normalMotion.enter != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.enter), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Cutin:
					if (ub.unit.normalMotion.cutin != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.cutin), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Jump:
					if (ub.unit.normalMotion.jump != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.jump), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.Withdraw:
					if (ub.unit.normalMotion.withdraw != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.withdraw), ev.duration);
					}
					break;
				case MovieEvent.StockMotion.IdleRelax:
					if (ub.unit.normalMotion.idleRelax != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.idleRelax), ev.duration);
					} else if (ub.unit.normalMotion.idle != null) {
						anim.CrossFade(Util.ClipName(ub.unit.normalMotion.idle), ev.duration);
					}
					break;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Uses the clip preloaded into ev.animClipCache. It adds the clip under its own name to every
	/// Animation in the clone, sets non-looping clips to default wrap, then crossfades to it over
	/// ev.duration. If no clip was loaded or the target does not resolve, nothing happens.
	/// </summary>
	private IEnumerator FuncPlayAnimClip(MovieEvent ev)
	{
		UnitBag ub = null;
		switch(ev.unitTarget) {
		case MovieEvent.UnitTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			break;
		case MovieEvent.UnitTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		case MovieEvent.UnitTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			break;
		}
		if (ub != null && ev.animClipCache != null) {
			foreach (UnityEngine.Animation anim in ub.obj.GetComponentsInChildren<UnityEngine.Animation>()) {
				anim.AddClip(ev.animClipCache.Data.clip, Util.ClipName(ev.animClipCache.Data.clip));
				AnimationState s = anim[Util.ClipName(ev.animClipCache.Data.clip)];
				if (s.wrapMode != WrapMode.Loop) {
					s.wrapMode = WrapMode.Default;
				}
			}
			foreach (RealTimeAnimation anim in ub.obj.GetComponentsInChildren<RealTimeAnimation>()) {
				if(ev.animClipCache != null) {
					anim.CrossFade(Util.ClipName(ev.animClipCache.Data.clip), ev.duration);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Toggles the renderer of the first UnitShadow under the target: a value of zero shows the
	/// shadow and any other value hides it.
	/// </summary>
	private IEnumerator FuncCharShadow(MovieEvent ev)
	{
		UnitBag ub = null;
		GameObject go = null;
		switch (ev.visibleTarget) {
		case MovieEvent.VisibleTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			go = (ub != null) ? ub.obj : null;
			break;
		case MovieEvent.VisibleTarget.Fairy:
			if (m_Fairy != null) {
				go = m_Fairy.gameObject;
			}
			break;
		}
		if(go != null) {
			UnitShadow us = go.GetComponentInChildren<UnitShadow>();
			if (us != null) {
				us.gameObject.GetComponent<Renderer>().enabled = (ev.value == 0.0f);
			}
			yield return null;
		}
	}
	/// <summary>
	/// Adds a speaker line to the chat log, with the speaker resolved as in FuncTalk. A value of
	/// zero uses the left prefab and slides in from x = 1024; any other value uses the right prefab
	/// from x = -1024. The line springs to x = 0 at the current line offset.
	/// </summary>
	private IEnumerator FuncChat(MovieEvent ev)
	{
		MstUnit.Param mstUnit = null;
		UnitBag ub = null;
		switch (ev.talkTarget) {
		case MovieEvent.TalkTarget.Player:
			ub = (0 <= ev.id && ev.id < m_PlayerUnitBag.Count) ? m_PlayerUnitBag[ev.id] : null;
			if(ub != null) {
				mstUnit = ub.unit.mstUnit;
			}
			break;
		case MovieEvent.TalkTarget.NPC:
			ub = m_NPCUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			if(ub != null) {
				mstUnit = ub.unit.mstUnit;
			}
			break;
		case MovieEvent.TalkTarget.Enemy:
			ub = m_EnemyUnitBag.Find(it => it.unit.entryUnit.id == ev.id);
			if(ub != null) {
				mstUnit = ub.unit.mstUnit;
			}
			break;
		case MovieEvent.TalkTarget.UnitID:
			if (MstUnit.instance != null) {
				mstUnit = MstUnit.instance.Search(ev.id);
			}
			break;
		}

		if(mstUnit != null) {
			GameObject go;
			if(ev.value == 0.0f) {
				go = Util.Instantiate(m_LineChatLPrefb, m_ChatRoot.transform);
			} else {
				go = Util.Instantiate(m_LineChatRPrefb, m_ChatRoot.transform);
			}
			if(ev.value == 0.0f) {
				go.transform.localPosition = new Vector3(1024.0f, -m_LineY, 0.0f);
			} else {
				go.transform.localPosition = new Vector3(-1024.0f, -m_LineY, 0.0f);
			}
			SpringPosition sp = SpringPosition.Begin(go, new Vector3(0.0f, -m_LineY, 0.0f), 15.0f);
			sp.ignoreTimeScale = true;
			m_StageMovieChatPanel = go.GetComponent<StageMovieChatPanel>();
			m_StageMovieChatPanel.TweenAlphas();
			m_StageMovieChatPanel.m_MessageTarget = gameObject;
			m_StageMovieChatPanel.LoadIcon(mstUnit.id);
			m_StageMovieChatPanel.m_UITypewriter.text = MovieTextFilter.PreFilter(ev.message);
			m_StageMovieChatPanel.m_UITypewriter.Reset();
			// Every frame until typing completes or a skip, the log scrolls so the growing panel's
			// bottom stays inside the viewport, using the same calculation as FuncTapWait.
			do {
				yield return null;
				Bounds wB               = m_StageMovieChatPanel.GetBounds();
				Vector3 vBottomLeft     = m_UICamera.WorldToViewportPoint(wB.min);
				if (vBottomLeft.y < 0) {
					Vector3 wClip           = m_UICamera.ViewportToWorldPoint (new Vector3(vBottomLeft.x, 0.0f, vBottomLeft.z));
					Matrix4x4 wToL          = m_ScrollView.transform.worldToLocalMatrix;
					Vector3 lSrc            = wToL.MultiplyPoint(wB.min);
					Vector3 lDst            = m_ScrollView.transform.worldToLocalMatrix.MultiplyPoint(wClip);
					m_ScrollView.MoveRelative(new Vector3(0.0f, lDst.y - lSrc.y, 0.0f));
				}
			} while (!m_StageMovieChatPanel.m_UITypewriter.isComplete && !m_Skip);
			// Reserves this panel's height; for example, m_LineY 0 plus a 120-high panel puts the
			// next line at y = -120.
			m_LineY += m_StageMovieChatPanel.PanelHeight();
		}
	}

	/// <summary>
	/// Same as FuncChat, with a narration panel that has no speaker or icon. ev.value only chooses
	/// which side it slides in from.
	/// </summary>
	private IEnumerator FuncChatNarration(MovieEvent ev)
	{
		GameObject go = Util.Instantiate(m_LineNarrationPrefb, m_ChatRoot.transform);
		if(ev.value == 0.0f) {
			go.transform.localPosition = new Vector3(1024.0f, -m_LineY, 0.0f);
		} else {
			go.transform.localPosition = new Vector3(-1024.0f, -m_LineY, 0.0f);
		}
		SpringPosition sp = SpringPosition.Begin(go, new Vector3(0.0f, -m_LineY, 0.0f), 15.0f);
		sp.ignoreTimeScale = true;
		m_StageMovieChatPanel = go.GetComponent<StageMovieChatPanel>();
		m_StageMovieChatPanel.TweenAlphas();
		m_StageMovieChatPanel.m_MessageTarget = gameObject;
		m_StageMovieChatPanel.m_UITypewriter.text = MovieTextFilter.PreFilter(ev.message);
		m_StageMovieChatPanel.m_UITypewriter.Reset();
		do {
			yield return null;
			Bounds wB               = m_StageMovieChatPanel.GetBounds();
			Vector3 vBottomLeft     = m_UICamera.WorldToViewportPoint(wB.min);
			if (vBottomLeft.y < 0) {
				Vector3 wClip           = m_UICamera.ViewportToWorldPoint (new Vector3(vBottomLeft.x, 0.0f, vBottomLeft.z));
				Matrix4x4 wToL          = m_ScrollView.transform.worldToLocalMatrix;
				Vector3 lSrc            = wToL.MultiplyPoint(wB.min);
				Vector3 lDst            = m_ScrollView.transform.worldToLocalMatrix.MultiplyPoint(wClip);
				m_ScrollView.MoveRelative(new Vector3(0.0f, lDst.y - lSrc.y, 0.0f));
			}
		} while (!m_StageMovieChatPanel.m_UITypewriter.isComplete && !m_Skip);
		m_LineY += m_StageMovieChatPanel.PanelHeight();
	}

	/// <summary>
	/// Replaces the chat root with an empty one, restarts the line offset at zero, and scrolls the
	/// view back to its origin. Afterwards, tap waits use the fixed indicators again until a new
	/// line is added.
	/// </summary>
	private void FuncChatReset(MovieEvent ev)
	{
		if (m_ChatRoot != null) {
			UnityEngine.Object.Destroy(m_ChatRoot);
			m_ChatRoot = null;
		}
		m_ChatRoot = new GameObject("ChatRoot");
		m_ChatRoot.transform.parent = m_ScrollRoot.transform;
		m_ChatRoot.transform.localPosition = Vector3.zero;
		m_ChatRoot.transform.localRotation = Quaternion.identity;
		m_ChatRoot.transform.localScale = Vector3.one;

		m_LineY = 0;
		m_ScrollView.MoveRelative(m_ScrollView.transform.localPosition * -1.0f);
	}

	/// <summary>
	/// Editor-only events: they finish immediately during play.
	/// </summary>
	private IEnumerator FuncEditorPlaySpeed(MovieEvent ev)
	{
		yield break;
	}

	private IEnumerator FuncEditorPlayPause(MovieEvent ev)
	{
		yield break;
	}

	/// <summary>
	/// Tap handler. It always sets m_Tap, but a tap that arrives while text is still typing also
	/// completes that text. Because each tap wait clears m_Tap first, that same tap does not also
	/// release the following tap wait. While a chat panel exists, taps act on its typewriter and
	/// never on the talk message.
	/// </summary>
	public void OnBaseClick()
	{
		m_Tap = true;
		if (m_StageMovieChatPanel != null) {
			if (m_StageMovieChatPanel.m_UITypewriter != null) {
				if (!m_StageMovieChatPanel.m_UITypewriter.isComplete) {
					m_StageMovieChatPanel.m_UITypewriter.Complete();
				}
			}
		} else if (!m_UITalkMessage.isComplete) {
			m_UITalkMessage.Complete();
		}
	}

    /// <summary>
    /// Raises the skip flag that ends ___Play and every pending wait.
    /// </summary>
    public void OnSkip()
	{
		m_Skip = true;
	}
	
	/// <summary>
	/// Prepares the auto-tap switch for the current event from the saved option, then registers
	/// this object's OnSkip and OnClickAutoTap as its callbacks by name. Does nothing when no
	/// switch is assigned.
	/// </summary>
	private void AutoTapInit()
	{
        if (_AutoTapSwitch == null) { return; }
        _AutoTapSwitch.ConditionFor_IsAuto(true);
        
        GameOption gameOption = GameOptionManager.GetGameOption();
        bool isAutoTapUse = gameOption._AutoTapUse;
        _AutoTapSwitch.SetAutoTapInit(isAutoTapUse, 2);

        bool isView = _AutoTapSwitch.ConditionFor_IsView();
        _AutoTapSwitch.SetUI_IsView(isView);

        _AutoTapSwitch.SetAutoTapPlayMethod(this.gameObject, "OnSkip", "OnClickAutoTap");
	}

    /// <summary>
    /// Stores the switch's current auto-tap choice in the game options and saves them.
    /// </summary>
    private void OnClickAutoTap()
    {
        bool isAutoTapUse = _AutoTapSwitch.GetAutoTapUse();
        GameOption gameOption = GameOptionManager.GetGameOption();
        {
            gameOption._AutoTapUse = isAutoTapUse;
            GameOptionManager.instance.SaveData();
        }
    }

    /// <summary>
    /// Turns the saved auto-tap option off and saves it, but only while the switch UI is shown.
    /// </summary>
    private void AutoTapOFF()
    {
        if (_AutoTapSwitch.IsView == false) { return; }
        GameOption gameOption = GameOptionManager.GetGameOption();
        gameOption._AutoTapUse = false;
        GameOptionManager.instance.SaveData();
    }
}
