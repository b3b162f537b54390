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
			// The menu's data first: its Start fills the friends, units and items that the first page's InitializePage reads.
			Root("MenuGameData", typeof(MenuGameData));
			HomeMenu.Build();
			// The manager carries the native web view, and its panel prefab (header, footers, the loading cover) opens over the page.
			Set(Root("WebViewManager", typeof(WebViewManager), typeof(WebViewObject)).GetComponent<WebViewManager>(), "_WebViewPrefab", HomeMenu.Asset("WebViewPanel", typeof(WebViewPanel)));
			Units();
			// The pages pose units (troops' top page, previews) from the factory's pose template.
			Set(UnityEngine.Object.FindObjectOfType(typeof(UnitFactory)), "unitPoseTemplate", HomeMenu.Asset("UnitPose", typeof(UnitControllerPose)));
			// The tutorial's script (src/Resources/Tutorial/TutorialData), one step: the home menu reached with the first stage cleared.
			Set(Root("TutorialController", typeof(TutorialController)).GetComponent<TutorialController>(), "m_TutorialData", Resources.Load("Tutorial/TutorialData"));
			Common();
			Loading();
		});
		// The layer collision matrix: a side's weapons (player 17, enemy 18) meet only the other side's bodies (15, 16).
		foreach (var (a, b) in new[] { (LayerSettings.PLAYER_UNIT, LayerSettings.PLAYER_ATTACK), (LayerSettings.ENEMY_UNIT, LayerSettings.ENEMY_ATTACK), (LayerSettings.PLAYER_ATTACK, LayerSettings.PLAYER_ATTACK), (LayerSettings.ENEMY_ATTACK, LayerSettings.ENEMY_ATTACK), (LayerSettings.PLAYER_ATTACK, LayerSettings.ENEMY_ATTACK) })
			EngineHost.IgnoreLayerCollision(a, b);
		EngineHost.RegisterScene("MainStage", () =>
		{
			var ui = Root("StageInterfaceController", typeof(StageInterfaceController)).GetComponent<StageInterfaceController>();
			// The title, the panels shown later, the first result page (its stars, its auto switch), the labels over units.
			Part(ui, "gameTitleUI", typeof(TweenAlpha), typeof(TweenScale)).SetActive(false);
			foreach (var hidden in new[] { "bossDialog", "rankUpDialog", "PauseUI", "victoryUI", "sectionVictoryUI", "defeatUI", "timeoutUI", "retreatUI", "gameStartUI" })
				Part(ui, hidden).SetActive(false);
			// The UI's camera takes the touches (UICamera).
			Part(ui, "uiCamera", typeof(Camera), typeof(UICamera));
			var result = Part(ui, "gameResultUI", typeof(PreResultInterfaceController)).GetComponent<PreResultInterfaceController>();
			Set(result, "_StageInterfaceController", ui);
			var stars = Part(result, "m_DifficultStarsParent", typeof(ObjectList));
			Set(stars.GetComponent<ObjectList>(), "ListItems", new[] { "StarsBase", "StarLeft", "StarCenter", "StarRight", "NewStar", "StarFinish" }.Select(n => Child(stars, n)).ToArray());
			var resultSwitch = Part(Part(result, "_AutoTapSwitch", typeof(AutoTapSwitch)).GetComponent<AutoTapSwitch>(), "_SwitchUI", typeof(SwitchUI)).GetComponent<SwitchUI>();
			(resultSwitch._OnTarget, resultSwitch._OffTarget) = (Child(resultSwitch.gameObject, "On"), Child(resultSwitch.gameObject, "Off"));
			result.gameObject.SetActive(false);
			ui.hpBarPrefab = EngineHost.Prefab(() =>
			{
				var bar = new GameObject("HpBar", typeof(HpBar), typeof(FellowObject));
				var slider = Part(bar.GetComponent<HpBar>(), "slider", typeof(UISlider)).GetComponent<UISlider>();
				slider.foregroundWidget = Child(slider.gameObject, "Foreground", typeof(UISprite)).GetComponent<UISprite>();
				return bar;
			});
			ui.exclamationPrefab = Asset("Exclamation", typeof(Exclamation), typeof(FellowObject));
			Set(ui, "popupDamageLabel", Asset("PopupDamageLabel", typeof(PopupDamageLabel)));
			foreach (var label in new[] { "missLabel", "criticalLabel", "criticalEnemyLabel" })
				Set(ui, label, EngineHost.Prefab(() => Child(new GameObject(label, typeof(DamageLabel)), "Label", typeof(UILabel)).transform.parent.gameObject));
			Set(Part(ui, "_TimeCount", typeof(NGUINumberCountDown)).GetComponent<NGUINumberCountDown>(), "_MessageReceiver", ui.gameObject);
			foreach (var banner in new[] { "UnitDeadPrefab", "EnemyDeadPrefab" })
				Set(ui, banner, Asset(banner, typeof(UnitKnockOutBanner)));
			foreach (var t in new[] { typeof(BuffController), typeof(TreasureBoxController),
				typeof(SkillMovieController), typeof(StageEffectController) })
				Root(t.Name, t);
			// The shake when the base is hit (raid and defense maps).
			Root("CameraAnimation", typeof(Animation), typeof(CameraAnimation)).GetComponent<Animation>().AddClip(new AnimationClip { name = "CameraShake", length = 0.5f }, "CameraShake");
			// A dead enemy's crystals: coins without a label or effects (counted at once).
			var coins = Root("CoinController", typeof(CoinController)).GetComponent<CoinController>();
			coins.coin1 = coins.coin5 = coins.coin10 = coins.coin100 = EngineHost.Prefab(() =>
			{
				var coin = new GameObject("Coin", typeof(CoinObject)).GetComponent<CoinObject>();
				coin.getEffect = coin.toGuiEffect = coin.getCoinLabel = None<GameObject>();
				return coin.gameObject;
			});
			var game = Root("GameController", typeof(GameController)).GetComponent<GameController>();
			// The defense curve (src/Resources/Config/UnitConfig): avatar defense x (level / 100 + 1).
			game.m_UnitConfig = (UnitConfig)Resources.Load("Config/UnitConfig");
			Set(game, "fairyPrefab", EngineHost.Prefab(() =>
			{
				var fairy = new GameObject("Fairy", typeof(FairyController));
				Child(fairy, "Voice", typeof(AudioSource), typeof(UnitAudioSource));
				return fairy;
			}));
			Set(game, "fairy", None<FairyController>());
			// The battle camera (MainCamera), raised behind the field and looking down at it.
			var camera = Root("CameraController", typeof(Camera), typeof(ShaderReplacement), typeof(Animation), typeof(CameraController));
			(camera.tag, camera.transform.position, camera.transform.rotation) = ("MainCamera", new Vector3(0f, 12f, -10f), Quaternion.Euler(45f, 0f, 0f));
			camera.GetComponent<Animation>().AddClip(new AnimationClip { name = "Camera_StageClear", length = 1f }, "Camera_StageClear");
			var movie = Root("StageMovieController", typeof(StageMovieController)).GetComponent<StageMovieController>();
			Set(movie, "m_MainCamera", camera);
			Part(movie, "m_MovieCamera", typeof(Camera));
			Part(movie, "m_MovieBGCamera", typeof(Camera));
			var command = Root("CommandModeController", typeof(CommandModeController)).GetComponent<CommandModeController>();
			Part(command, "_CommandModeUI", typeof(UIPanel));
			// The cut-in of a deployed unit.
			Part(command, "unitEnter", typeof(UnitEnter));
			// A defense map's unit cards, dragged onto the field.
			Set(command, "dropUnitIcon", EngineHost.Prefab(() =>
			{
				var card = new GameObject("DragDropUnitIcon", typeof(DragDropUnitIcon), typeof(UIDragObject));
				Child(card, "Cost", typeof(UILabel));
				return card;
			}));
			BattleHud.Build(ui);
			Units();
			Common();
			Loading();
		});
		foreach (var map in new[] { "Map00001", "Map00002", "Map00003", "Map10101", "Map10102" })
			EngineHost.RegisterScene(map, Map);
		// A battle's end: the result pages (unit panels, reward icons) and the continue's reload of the map.
		EngineHost.RegisterScene("StageResult", () =>
		{
			var result = Root("ResultInterfaceController", typeof(ResultInterfaceController)).GetComponent<ResultInterfaceController>();
			Set(result, "m_ResultUnitPanelPrefb", Asset("ResultUnitPanel", typeof(ResultUnitPanel)));
			Set(result, "m_IconPrefb", Asset("ResultItemIcon", typeof(ResultItemIcon)));
			// The raid reward's and the event points' dialogs.
			foreach (var dialog in new[] { "m_RaidRewardDlg", "m_RaidRewardDlgSimple" })
				Set(result, dialog, HomeMenu.Asset(dialog, typeof(RaidRewardDialog)));
			Common();
			Loading();
		});
		EngineHost.RegisterScene("Continue", () => { Root("ContinueThunk", typeof(ContinueThunk)); Common(); Loading(); });
		// The scenes after the start (their roots only; the start flow does not reach them).
		foreach (var (name, roots) in new[] { ("Menu", new[] { typeof(MainMenuController), typeof(StageMenuController) }), ("StageSelect", new[] { typeof(StageSelectController), typeof(StageSelect) }),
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

	// A map scene: the Map with its camera path (two points along z), the start at the origin, the enemies' places
	// (UnitPosition 1, and 2 to 5 beside it: a VS team's five slots) 12 ahead and the goal (a trigger zone) 30 ahead;
	// the defense gates at the goal and the start.
	static void Map()
	{
		var map = Root("Map", typeof(Map));
		var path = new Transform[2];
		for (int i = 0; i < path.Length; i++)
		{
			path[i] = Child(map, "CameraPath" + i).transform;
			path[i].localPosition = new Vector3(0f, 0f, 30f * i);
		}
		map.GetComponent<Map>().cameraPath = path;
		var goal = Part(map.GetComponent<Map>(), "playerDestination", typeof(BoxCollider), typeof(Rigidbody), typeof(PlayerTarget));
		goal.transform.localPosition = new Vector3(0f, 0f, 30f);
		(goal.GetComponent<BoxCollider>().isTrigger, goal.GetComponent<BoxCollider>().size, goal.GetComponent<Rigidbody>().isKinematic) = (true, new Vector3(10f, 2f, 1f), true);
		// A defense map's two gates (breakable): the enemies' far off, which the player's units break, and the player's own at the start.
		Part(map.GetComponent<Map>(), "playerDestinationForLineDefense", typeof(BoxCollider), typeof(BreakableObject)).transform.localPosition = new Vector3(0f, 0f, 30f);
		Part(map.GetComponent<Map>(), "enemyDestination", typeof(BoxCollider), typeof(BreakableObject));
		for (int id = 1; id <= 5; id++)
		{
			var place = Child(map, "UnitPosition" + id, typeof(UnitPosition));
			place.GetComponent<UnitPosition>().id = id;
			place.transform.localPosition = new Vector3((id % 2 == 0 ? 2f : -2f) * (id / 2), 0f, 12f);
		}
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
	internal static void Units()
	{
		Set(Root("UnitFactory", typeof(UnitFactory)).GetComponent<UnitFactory>(), "unitTemplate", EngineHost.Prefab(() =>
		{
			var unit = new GameObject("Unit", typeof(NavMeshAgent), typeof(UnitController));
			Part(unit.GetComponent<UnitController>(), "moveAnchor", typeof(Animation));
			// The model's colour tween (the materials' _Color).
			Part(unit.GetComponent<UnitController>(), "modelTween", typeof(TweenScale), typeof(TweenChildrenColorProperty)).GetComponent<TweenChildrenColorProperty>().property = "_Color";
			Child(unit, "Voice", typeof(AudioSource), typeof(UnitAudioSource));
			return unit;
		}));
		var param = Root("UnitParam", typeof(UnitParam)).GetComponent<UnitParam>();
		param.shadow = Asset("Shadow", typeof(MeshRenderer), typeof(UnitShadow));
		param.shadow.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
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
		// Its camera takes taps (UICamera) only once a tips page waits for one.
		Part(Root("LoadingController", typeof(LoadingController)).GetComponent<LoadingController>(), "_LCCamera", typeof(Camera), typeof(UICamera)).GetComponent<UICamera>().enabled = false;
	}

	internal static GameObject Root(string name, params Type[] components) { return new GameObject(name, components); }

	// A prefab asset carrying the components.
	internal static GameObject Asset(string name, params Type[] components) { return EngineHost.Prefab(() => new GameObject(name, components)); }

	internal static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// A part that the scene file links to a component: a child carrying the components, set into the named field.
	internal static GameObject Part(Component owner, string field, params Type[] components)
	{
		var go = Child(owner.gameObject, field, components);
		var f = owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		f.SetValue(owner, f.FieldType == typeof(GameObject) ? go : go.GetComponents<Component>().First(f.FieldType.IsInstanceOfType));
		return go;
	}

	// An empty reference in the scene file (a missing object, equal to null), where no object is linked.
	internal static T None<T>() where T : UnityEngine.Object
	{
		var go = typeof(T) == typeof(GameObject) ? new GameObject("None") : new GameObject("None", typeof(T));
		var none = go as T ?? go.GetComponent<T>();
		UnityEngine.Object.DestroyImmediate(go);
		return none;
	}

	// Sets a serialized field (as the scene file links one object to another).
	internal static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}
}
