// Example host: the scene table, the scenes the game's code loads, each with its root objects (what the scene files held).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	// Registers every scene, Splash first (build index 0).
	public static void Register()
	{
		EngineHost.RegisterScene("Splash", () =>
		{
			Keepers();
			var splash = Root("SplashController", typeof(SplashController)).GetComponent<SplashController>();
			Part(splash, "m_VersionError").SetActive(false);
			Part(splash, "m_MaintenanceError", typeof(UILabel)).SetActive(false);
			Common();
		});
		EngineHost.RegisterScene("Title", () => { Root("TitleController", typeof(TitleController)); Common(); Loading(); });
		EngineHost.RegisterScene("Loading", () => { Common(); Loading(); });
		EngineHost.RegisterScene("Namingway", () => { Root("NamingwayController", typeof(NamingwayController)); Root("Camera1", typeof(Camera)); Common(); Loading(); });
		EngineHost.RegisterScene("InitialAvatarSelect", () =>
		{
			var select = Root("InitialAvatarSelectController", typeof(InitialAvatarSelectController)).GetComponent<InitialAvatarSelectController>();
			Part(select, "m_DecisionButton", typeof(UIButton), typeof(BoxCollider));
			Part(select, "m_ButtonFemale", typeof(BoxCollider));
			Part(select, "m_ButtonMale", typeof(BoxCollider));
			Part(select, "m_FemaleEmp", typeof(TweenScale));
			Part(select, "m_MaleEmp", typeof(TweenScale));
			select.m_Female = select.m_Male = None<GameObject>();
			Root("Camera0", typeof(Camera));
			Root("UnitAnchor0");
			Root("UnitAnchor1");
			Units();
			Common();
			Loading();
		});
		EngineHost.RegisterScene("HomeMenu", () =>
		{
			var top = Root("MyRoomTop", typeof(MyRoomTop));
			Set(Root("MyRoomInitializer", typeof(MyRoomInitializer)).GetComponent<MyRoomInitializer>(), "m_MyRoomTop", top.GetComponent<MyRoomTop>());
			Root("MenuGameData", typeof(MenuGameData));
			Set(Root("TutorialController", typeof(TutorialController)).GetComponent<TutorialController>(), "m_TutorialData", ScriptableObject.CreateInstance<LcMstTutorial>());
			Common();
			Loading();
		});
		EngineHost.RegisterScene("MainStage", () =>
		{
			var ui = Root("StageInterfaceController", typeof(StageInterfaceController)).GetComponent<StageInterfaceController>();
			ui.hpBarPrefab = Asset("HpBar", typeof(HpBar), typeof(FellowObject));
			ui.exclamationPrefab = Asset("Exclamation", typeof(Exclamation), typeof(FellowObject));
			Set(Part(ui, "_TimeCount", typeof(NGUINumberCountDown)).GetComponent<NGUINumberCountDown>(), "_MessageReceiver", ui.gameObject);
			foreach (var t in new[] { typeof(BuffController), typeof(TreasureBoxController),
				typeof(SkillMovieController), typeof(StageEffectController), typeof(CoinController), typeof(CameraAnimation) })
				Root(t.Name, t);
			var game = Root("GameController", typeof(GameController)).GetComponent<GameController>();
			Set(game, "fairyPrefab", EngineHost.Prefab(() =>
			{
				var fairy = new GameObject("Fairy", typeof(FairyController));
				Child(fairy, "Voice", typeof(AudioSource), typeof(UnitAudioSource));
				return fairy;
			}));
			Set(game, "fairy", None<FairyController>());
			var camera = Root("CameraController", typeof(Camera), typeof(ShaderReplacement), typeof(CameraController));
			var movie = Root("StageMovieController", typeof(StageMovieController)).GetComponent<StageMovieController>();
			Set(movie, "m_MainCamera", camera);
			Part(movie, "m_MovieCamera", typeof(Camera));
			Part(movie, "m_MovieBGCamera", typeof(Camera));
			Part(Root("CommandModeController", typeof(CommandModeController)).GetComponent<CommandModeController>(), "_CommandModeUI", typeof(UIPanel));
			Units();
			Common();
			Loading();
		});
		foreach (var map in new[] { "Map00001", "Map00002", "Map00003", "Map10101", "Map10102" })
			EngineHost.RegisterScene(map, Map);
		// The scenes after the start (their roots only; the start flow does not reach them).
		foreach (var (name, roots) in new[] { ("StageResult", new[] { typeof(ResultInterfaceController) }), ("Continue", new[] { typeof(ContinueThunk) }),
			("Menu", new[] { typeof(MainMenuController), typeof(StageMenuController) }), ("StageSelect", new[] { typeof(StageSelectController), typeof(StageSelect) }),
			("UnitPreview", new[] { typeof(UnitPreviewController) }), ("ClearCache", new[] { typeof(ClearCache) }), ("RaidSupporters", new[] { typeof(SupporterController) }) })
			EngineHost.RegisterScene(name, () =>
			{
				foreach (var t in roots)
					Root(t.Name, t);
				Common();
				Loading();
			});
	}

	// Points the addresses the code names (ServerAddress, the maintenance page, the server's own https) at the server stand-in.
	public static void MapServer(string authority)
	{
		foreach (var host in new[] { "203.0.113.10", "203.0.113.11", "203.0.113.12", "203.0.113.20", "203.0.113.30", "203.0.113.40", "game-api.example", "www.game.example", authority })
			EngineHost.MapHost(host, authority);
	}

	// A map scene: the Map with its camera path (two points along z); the rest at the origin.
	static void Map()
	{
		var map = Root("Map", typeof(Map));
		var path = new Transform[2];
		for (int i = 0; i < path.Length; i++)
		{
			path[i] = Child(map, "CameraPath" + i).transform;
			path[i].localPosition = new Vector3(0f, 0f, 10f * i);
		}
		map.GetComponent<Map>().cameraPath = path;
	}

	// The objects the first scene holds that live on across scenes (DontDestroyOnLoad in their Awake).
	static void Keepers()
	{
		var rpc = Root("JsonRpc", typeof(JsonRpc)).GetComponent<JsonRpc>();
		var reconnect = Child(rpc.gameObject, "AutoReconnection", typeof(AutoReconnection)).GetComponent<AutoReconnection>();
		var disconnect = Child(rpc.gameObject, "ForceDisconnection", typeof(ForceDisconnection)).GetComponent<ForceDisconnection>();
		Child(rpc.gameObject, "JsonRpcErrorPolicy", typeof(JsonRpcErrorPolicy));
		rpc.DefInvaliteParamater = rpc.DefDatabaseError = rpc.DefInvaliteUser = rpc.DefMCryptError = disconnect;
		rpc.DefMaintenance = rpc.DefDuplicateLogin = rpc.DefMaintenanceLoginError = disconnect;
		rpc.DefLastActivityError = rpc.DefSessionTimeout = reconnect;
		Root("MelratorDelegates", typeof(MelratorDelegates));
		Root("AssetBundleController", typeof(AssetBundleController));
		Root("SoundManager", typeof(SoundManager));
		Root("IconManager", typeof(IconManager));
		Root("AnimClipManager", typeof(AnimClipManager));
	}

	// The unit factory and unit parameters with the prefabs they build units from (unit template, shadow, hit collision).
	static void Units()
	{
		Set(Root("UnitFactory", typeof(UnitFactory)).GetComponent<UnitFactory>(), "unitTemplate", EngineHost.Prefab(() =>
		{
			var unit = new GameObject("Unit", typeof(NavMeshAgent), typeof(UnitController));
			Part(unit.GetComponent<UnitController>(), "moveAnchor", typeof(Animation));
			Child(unit, "Voice", typeof(AudioSource), typeof(UnitAudioSource));
			return unit;
		}));
		var param = Root("UnitParam", typeof(UnitParam)).GetComponent<UnitParam>();
		param.shadow = Asset("Shadow", typeof(MeshRenderer), typeof(UnitShadow));
		param.collision = Asset("Collision", typeof(CapsuleCollider));
	}

	// What every scene has: the fade and the waiting cursor.
	static void Common()
	{
		Root("SceneFade", typeof(SceneFade));
		Root("WaitingAnimation", typeof(WaitingAnimation));
	}

	// The loading screen that carries a scene change (LoadingController.currentInstance).
	static void Loading()
	{
		Root("LoadingController", typeof(LoadingController));
	}

	static GameObject Root(string name, params Type[] components) { return new GameObject(name, components); }

	// A prefab asset carrying the components.
	static GameObject Asset(string name, params Type[] components) { return EngineHost.Prefab(() => new GameObject(name, components)); }

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// A part that the scene file links to a component: a child carrying the components, set into the named field.
	static GameObject Part(Component owner, string field, params Type[] components)
	{
		var go = Child(owner.gameObject, field, components);
		var f = owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		f.SetValue(owner, f.FieldType == typeof(GameObject) ? go : go.GetComponents<Component>().First(f.FieldType.IsInstanceOfType));
		return go;
	}

	// An empty reference in the scene file (a missing object, equal to null), where no object is linked.
	static T None<T>() where T : UnityEngine.Object
	{
		var go = typeof(T) == typeof(GameObject) ? new GameObject("None") : new GameObject("None", typeof(T));
		var none = go as T ?? go.GetComponent<T>();
		UnityEngine.Object.DestroyImmediate(go);
		return none;
	}

	// Sets a serialized field (as the scene file links one object to another).
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}
}
