/*
 * Turns a unit icon into a drag source that deploys its unit onto the field or trashes it,
 * depending on the player's coins. OnPress decides what the press allows, and OnDragDropStart
 * lifts the icon into the drag root. OnDragDropMove tracks droppability and the trash area, and
 * OnDragDropRelease spends coins and hands the icon to CommandModeController or sends it back
 * through ReturnToTable. Static flags share drag state with DropUnitCanceller, which shows the
 * trash area. Update tints and scales the icon every frame, and Initialize sets the terrain effect
 * shown on it.
 */
using UnityEngine;

public class DragDropUnitIcon : UIDragDropItem
{
	public UnitController unit { get; private set; }
	public int level { get { return (unit == null)? 1 : unit.level; } }

	[SerializeField]
	private GameObject notDroppableTexture = null;
	[SerializeField]
	private UIIcon m_Icon = null;

	/// <summary>
	/// Shared by every icon. DropUnitCanceller reads s_NowDragging and s_InGarbageBox, may clear
	/// s_NowDragging, and clears s_Doppelganger whenever no drag is active.
	/// </summary>
	static public bool s_NowDragging { get; set; }
	static public bool s_InGarbageBox { get; set; }
	static public bool s_Doppelganger { get; set; }

	public bool nowDragging { get; set; }
	public bool nowPress { get; set; }

	private bool cancellableCheck = false;
	private bool enterableCheck = false;
	/// <summary>
	/// True from OnDragDropStart until a release or GameCancel; release returns early when it is
	/// false, so the forced releases in Update and LateUpdate do nothing to icons that are not
	/// being dragged.
	/// </summary>
	private bool pressState = false;
	private bool lastDroppable = false;

	/// <summary>
	/// Parallel arrays filled in Awake: index i holds a widget with its original color and depth,
	/// so tinting and depth changes are always undone from the saved values.
	/// </summary>
	private UIWidget[] m_UIWidgets;
	private Color[] m_WidgetCols;
	private int[] m_WidgetDepths;

	[SerializeField]
	private GameObject _TerrainProperEffectObject;
	[SerializeField]
	private GameObject _TerrainProperEffectObject_AuraMini;
	[SerializeField]
	private GameObject _TerrainProperEffectObject_Aura;

	private float m_Scale = 1f;

	/// <summary>
	/// A drop spot is valid only when a touch exists, the touch hits no UI, and GameController
	/// accepts the position.
	/// </summary>
	void CheckDroppablePosition()
	{
		if(UICamera.currentTouch != null && !UICamera.Raycast(UICamera.currentTouch.pos))
			lastDroppable = GameController.instance.IsDroppable(UICamera.currentTouch.pos);
		else
			lastDroppable = false;
	}

	protected override void Awake()
	{
		// Remember starting values
		base.Awake();
		var uiWidgets = new System.Collections.Generic.List<UIWidget>();
		var widgetCols = new System.Collections.Generic.List<Color>();
		var widgetDepths = new System.Collections.Generic.List<int>();
		// Includes inactive children; widgets carrying a UIButton are skipped, so buttons keep
		// their own color and depth.
		foreach(var widget in gameObject.GetComponentsInChildren<UIWidget>(true))
		{
			if(null == widget.GetComponent<UIButton>())
			{
				uiWidgets.Add (widget);
				widgetCols.Add(widget.color);
				widgetDepths.Add (widget.depth);
			}
		}
		m_UIWidgets = uiWidgets.ToArray();
		m_WidgetCols = widgetCols.ToArray();
		m_WidgetDepths = widgetDepths.ToArray();
	}
	void OnEnable()
	{
		if(mTable != null)
			mTable.repositionNow = true;
	}
	protected override void Start()
	{
		base.Start();
		
		// Caches the original parent; ReturnToTable reparents to it after a drag moved the icon
		// under UIDragDropRoot.
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);
	}

	void OnDestroy()
	{
		// Removes OnLoadIcon from IconManager, which Initialize passed to LoadIcon.
		m_Icon.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}

	public void Initialize(UnitController unit)
	{		
		// Shows the empty icon until LoadIcon calls OnLoadIcon with the unit's icon.
		m_Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;

		this.unit = unit;
		if(unit != null)
		{
			GetComponentInChildren<UILabel>().text = unit.cost.ToString();
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(unit.mstUnit.id),string.Empty, OnLoadIcon );
		}
		Transform Ret_Tranc = null;
		// The three terrain effects are searched by name under the Effect child and hidden; a name
		// that is not found leaves the serialized reference in place.
		Transform _Effect   = _SearchChild ("Effect", transform);

		if(null != _Effect)
		{
			Ret_Tranc = _SearchChild ("TerrainProper", _Effect);
		}
		if(null != Ret_Tranc)
		{
			_TerrainProperEffectObject = Ret_Tranc.gameObject;
			_TerrainProperEffectObject.SetActive (false);
		}

		if(null != _Effect)
		{
			Ret_Tranc = _SearchChild ("TerrainProper_Aura", _Effect);
		}
		if(null != Ret_Tranc)
		{
			_TerrainProperEffectObject_Aura = Ret_Tranc.gameObject;
			_TerrainProperEffectObject_Aura.SetActive (false);
		}

		if(null != _Effect)
		{
			Ret_Tranc = _SearchChild ("TerrainProper_AuraMiniShine", _Effect);
		}
		if(null != Ret_Tranc)
		{
			_TerrainProperEffectObject_AuraMini = Ret_Tranc.gameObject;
			_TerrainProperEffectObject_AuraMini.SetActive (false);
		}

		Unit baseUnit = null;
		Friend friend = null;

		// The unit is looked up first among the player's own units, then among friends; if neither
		// matches, no terrain effect is shown.
		baseUnit = Player.SearchUnit (unit.entryUnit.id);
		if (baseUnit == null)
		{
			friend = Player.SearchFriend(unit.entryUnit.id);
			if (friend == null)
				return;
		}

		// リーダーユニットの地形ボーナスを参照
		if (friend != null)
		{
			// マスタを見てアクティブなイベントだったら補正を超えて表示しておく
			if(UnitManager.IsEventAbilityCheck (EventAbilityType.Unit, friend.leader_unit.mst_id, StageLoader.gameInfo.stageId ))
			{
				_TerrainProperEffectObject_Aura.SetActive(true);
				return;
			}
			else if(friend.leader_unit.weapon != null && UnitManager.IsEventAbilityCheck (EventAbilityType.Weapon, friend.leader_unit.weapon.mst_id, StageLoader.gameInfo.stageId ))
			{
				_TerrainProperEffectObject_Aura.SetActive(true);
				return;
			}
			else
			{
				foreach(FriendCloth cloth in friend.leader_unit.cloths)
				{
					if(UnitManager.IsEventAbilityCheck (EventAbilityType.Avatar, cloth.mst_id, StageLoader.gameInfo.stageId ))
					{
						_TerrainProperEffectObject_Aura.SetActive(true);
						return;
					}
				}
			}

			// Reached only when no event ability on the friend leader's unit, weapon or clothes
			// matched; those matches show the aura and return before any terrain value is used.
			int val = UnitManager.GetFriendUnit_MapReasonable (friend, StageLoader.gameInfo.stageId);

			TerrainProperEffect (val);
		}
		else
		{
			// 編成画面にあるユニットが選択されていた場合、リーダー位置にいるユニットの地形ボーナスを参照
			if (baseUnit.id == Player.user.leader_unit_id)
			{
				if(UnitManager.IsEventAbilityCheck (EventAbilityType.Unit, baseUnit.mst_id, StageLoader.gameInfo.stageId ))
				{
					_TerrainProperEffectObject_Aura.SetActive(true);
					return;
				}
				else
				{
					// Own units store weapon and cloth ids, so each is resolved through Player
					// before the event check; ids that do not resolve are skipped.
					Weapon weapon = Player.SearchWeapon(baseUnit.weapon);
					if(weapon != null && UnitManager.IsEventAbilityCheck (EventAbilityType.Weapon, weapon.mst_id, StageLoader.gameInfo.stageId ))
					{
						_TerrainProperEffectObject_Aura.SetActive(true);
						return;
					}
					else
					{
						foreach(long clothid in baseUnit.cloths)
						{
							Cloth cloth = Player.SearchCloth(clothid);
							if(cloth != null && UnitManager.IsEventAbilityCheck (EventAbilityType.Avatar, cloth.mst_id, StageLoader.gameInfo.stageId ))
							{
								_TerrainProperEffectObject_Aura.SetActive(true);
								return;
							}
						}
					}
				}
				int val = UnitManager.GetUnit_MapReasonable (baseUnit, StageLoader.gameInfo.stageId);

				TerrainProperEffect (val);
			}
			// 編成画面の他のユニットだったら、そのユニットの地形ボーナスを参照
			else
			{
				// Non-leader units skip the event checks and use only their own terrain value.
				int val = UnitManager.GetUnit_MapReasonable (baseUnit, StageLoader.gameInfo.stageId);

				TerrainProperEffect (val);
			}
		}
	}

	/// <summary>
	/// Depth-first, pre-order search that tests _Current itself first and returns the first
	/// transform with the name, or null.
	/// </summary>
	Transform _SearchChild(string _ObjectName, Transform _Current)
	{
		// 名前が一致するものが見つかったら、TransformそのものをReturn
		if(_Current.name == _ObjectName)
		{
			return _Current;
		}

		// この子の下にもっと子がいる限りループ
		for(int _i = 0;_i < _Current.childCount;_i++)
		{
			Transform _ret = null;

			// 再帰的に自分と同じことを子に実行
			_ret   = _SearchChild(_ObjectName, _Current.GetChild(_i));

			// もし探し出せてたら、Returnする
			if( null != _ret)
			{
				return _ret;
			}
		}

		// かわいそうだけど違ったのでnull
		return null;
	}

	void OnLoadIcon( IconDataRef icon )
	{
		if(icon != null)
			m_Icon.IconDataRef = icon;
	}

	void OnPress(bool isPressed)
	{	
		if (!interactable || UICamera.currentTouchID == -2 || UICamera.currentTouchID == -3) return;

		if (isPressed)
		{
			if (!mPressed)
			{
				mTouch = UICamera.currentTouch;
				mDragStartTime = RealTime.time + pressAndHoldDelay;
				mPressed = true;
			}
			// Example: with 5 coins, unit cost 8 and dropCoin 3, cancellableCheck is true and
			// enterableCheck false, so the drag starts and the status window shows, but only the
			// trash area can accept the icon.
			cancellableCheck = unit.cost <= CoinController.instance.Coin || CoinController.instance.dropCoin <= CoinController.instance.Coin;
			enterableCheck = unit.cost <= CoinController.instance.Coin && !GameController.instance.IsDoppelganger(unit);
			if(cancellableCheck || enterableCheck)
			{
				CommandModeController.instance.ShowUnitStatusWindow(unit);
				OnDragDropStart();
				nowPress = true;
			}
			if(enterableCheck)
				Camera.main.cullingMask |= 2048;
		}
		else
		{
			if (mPressed && mTouch == UICamera.currentTouch)
			{
				mPressed = false;
				mTouch = null;
			}
			// ドラッグはしていないがユニット情報は表示
			CommandModeController.instance.HideUnitStatusWindow ();
			// A released press hides the status window even when no drag took place.
			Camera.main.cullingMask &= ~2048;
			nowPress = false;
		}
	}

	// ドロップだけ改造
	protected override void OnDragDropStart()
	{
		// Replaces the base start. The icon joins draggedItems and its button or collider is
		// disabled on every press, but it is only lifted and made draggable when one of the press
		// checks passed.
		lastDroppable = false;
		pressState = true;
		if(!draggedItems.Contains(this)) draggedItems.Add(this);

		if (mButton != null)
		{
			mButton.isEnabled = false;
		}
		else if (mCollider != null)
		{
			mCollider.enabled = false;
		}
		else if (mCollider2D != null)
		{
			mCollider2D.enabled = false;
		}

		if(cancellableCheck || enterableCheck)
		{
			if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;

			for(int i = 0; i < m_UIWidgets.Length; ++i)
				m_UIWidgets[i].depth = m_WidgetDepths[i] + 100;

			Vector3 pos = mTrans.localPosition;
			pos.z = 0f;
			mTrans.localPosition = pos;
			
			TweenPosition tp = GetComponent<TweenPosition>();
			if (tp != null) tp.enabled = false;
			
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
			
			NGUITools.MarkParentAsChanged(gameObject);
			
			CheckDroppablePosition();
			notDroppableTexture.SetActive(!lastDroppable);
			
			s_NowDragging = true;
			nowDragging = true;
			s_InGarbageBox = false;
		}
	}
	// ドラッグ位置を規制
	protected override void OnDragDropMove(Vector2 delta)
	{
		if(!pressState) return;

		if(cancellableCheck || enterableCheck)
		{
			mTrans.localPosition += (Vector3)delta;
			CheckDroppablePosition();
			notDroppableTexture.SetActive(!lastDroppable);
			// The trash hit is recomputed on every move, and OnDragDropRelease reads the last
			// value.
			s_InGarbageBox = DropUnitCanceller.instance.HitCheck();
		}
	}

	// ドロップ後処理改造
	protected override void OnDragDropRelease(GameObject surface)
	{
		nowPress = false;
		if(!pressState) return;

		// While the appearance camera or a skill movie plays, any drop is refused and the icon
		// goes back to the table.
		if( StageEffectController.instance.bPlayingAppearanceCamera || SkillMovieController.instance.Playing ) // レベルアップなどが終了していない為、ドロップできない
		{
			s_NowDragging = false;
			nowDragging = false;
			if (mButton != null)
			{
				mButton.isEnabled = true;
			}
			else if (mCollider != null)
			{
				mCollider.enabled = true;
			}
			else if (mCollider2D != null)
			{
				mCollider2D.enabled = true;
			}
			ReturnToTable();
			s_InGarbageBox = false;
		}
		else if (!cloneOnDrag)
		{
			s_NowDragging = false;
			nowDragging = false;
			if (mButton != null)
			{
				mButton.isEnabled = true;
			}
			else if (mCollider != null)
			{
				mCollider.enabled = true;
			}
			else if (mCollider2D != null)
			{
				mCollider2D.enabled = true;
			}

			if(cancellableCheck || enterableCheck)
			{
				if(s_InGarbageBox)
				{
					// Trashing charges dropCoin, not the unit cost.
					CoinController.instance.ConsumeCoin(CoinController.instance.dropCoin);
					CommandModeController.instance.TrashUnit(this);
				}
				else if(lastDroppable && enterableCheck)
				{
					for(int i = 0; i < m_UIWidgets.Length; ++i)
						m_UIWidgets[i].depth = m_WidgetDepths[i];
					
					// The drop point is the icon's current screen position through the UI camera,
					// not the raw touch position.
					Vector3 screenPos = UICamera.currentCamera.WorldToScreenPoint(transform.position);
					
					GameController.instance.DropUnit(unit, new Vector2(screenPos.x, screenPos.y));
					CoinController.instance.ConsumeCoin(unit.cost);
					mDragging = false;
					CommandModeController.instance.DropUnit(this);
				}
				else
				{
					// Coins are read again at release, so a unit that was unaffordable at press
					// time can still be deployed. Example: cost 8, 5 coins at press, 9 at release
					// on a valid spot; the unit is dropped and 8 coins are spent.
					bool enterableCheck = unit.cost <= CoinController.instance.Coin && !GameController.instance.IsDoppelganger(unit);
					if (enterableCheck && lastDroppable )
					{
						Vector3 screenPos = UICamera.currentCamera.WorldToScreenPoint(transform.position);
					
						GameController.instance.DropUnit(unit, new Vector2(screenPos.x, screenPos.y));
						CoinController.instance.ConsumeCoin(unit.cost);
						mDragging = false;
						CommandModeController.instance.DropUnit(this);
					}
					else
					{
						ReturnToTable();
					}
				}
			}
			s_InGarbageBox = false;
		}
		else NGUITools.Destroy(gameObject);

		// Runs after every branch, including the cloneOnDrag destroy, so neither the status window
		// nor the culling bit outlives the drag.
		CommandModeController.instance.HideUnitStatusWindow ();
		Camera.main.cullingMask &= ~2048;

		pressState = false;
		OnDragDropEnd();
	}
	/// <summary>
	/// Aborts an active drag from outside, restoring input and returning the icon without spending
	/// coins; the status window and culling bit are cleared even when no drag is active.
	/// </summary>
	public void GameCancel()
	{
		if ( pressState )
		{
			s_NowDragging = false;
			nowDragging = false;
			s_InGarbageBox = false;
			if (mButton != null)
			{
				mButton.isEnabled = true;
			}
			else if (mCollider != null)
			{
				mCollider.enabled = true;
			}
			else if (mCollider2D != null)
			{
				mCollider2D.enabled = true;
			}
			ReturnToTable();
		}
		CommandModeController.instance.HideUnitStatusWindow ();
		Camera.main.cullingMask &= ~2048;
		pressState = false;
	}

	public void ReturnToTable()
	{
		notDroppableTexture.SetActive(false);
		// Undoes OnDragDropStart: the icon goes back under the cached parent with its original
		// depths, and scrolling and dragging are re-enabled.
		mTrans.parent = mParent;

		for(int i = 0; i < m_UIWidgets.Length; ++i)
			m_UIWidgets[i].depth = m_WidgetDepths[i];
			
		if (mDragScrollView != null) mDragScrollView.enabled = true;
		NGUITools.MarkParentAsChanged(gameObject);
		GetComponent<UIDragObject>().enabled = true;

		Camera.main.cullingMask &= ~2048;
	}

	void Update()
	{
		// Tints by affordability, multiplying the saved RGB while keeping alpha. Doppelgangers,
		// and icons the player cannot even pay the trash cost for, get 0.3; trash-only icons get
		// 0.6; affordable icons get full color. Example: a saved red of 1.0 becomes 0.3.
		if(GameController.instance.IsDoppelganger(unit))
		{
			if(nowPress) s_Doppelganger = true;

			for(int i = 0; i < m_UIWidgets.Length; ++i)
				m_UIWidgets[i].color = new Color( m_WidgetCols[i].r * 0.3f,
			                                 m_WidgetCols[i].g * 0.3f,
			                                 m_WidgetCols[i].b * 0.3f, m_WidgetCols[i].a );
		}
		else if(unit.cost <= CoinController.instance.Coin)
		{
			for(int i = 0; i < m_UIWidgets.Length; ++i)
				m_UIWidgets[i].color = new Color( m_WidgetCols[i].r * 1f,
			                              m_WidgetCols[i].g * 1f,
			                              m_WidgetCols[i].b * 1f, m_WidgetCols[i].a );
		}
		else if(CoinController.instance.dropCoin <= CoinController.instance.Coin)
		{
			for(int i = 0; i < m_UIWidgets.Length; ++i)
				m_UIWidgets[i].color = new Color( m_WidgetCols[i].r * 0.6f,
			                              m_WidgetCols[i].g * 0.6f,
			                              m_WidgetCols[i].b * 0.6f, m_WidgetCols[i].a );
		}
		else
		{
			for(int i = 0; i < m_UIWidgets.Length; ++i)
				m_UIWidgets[i].color = new Color( m_WidgetCols[i].r * 0.3f,
			                              m_WidgetCols[i].g * 0.3f,
			                              m_WidgetCols[i].b * 0.3f, m_WidgetCols[i].a );
		}
		if(nowPress)
		{
			//max:150
			m_Scale = Mathf.Min( 1.5f, m_Scale + Time.unscaledDeltaTime * 8);
			transform.localScale = new Vector3( m_Scale, m_Scale, 1f);
		}
		else
		{
			//min:100
			m_Scale = Mathf.Max( 1f, m_Scale - Time.unscaledDeltaTime * 8);
			transform.localScale = new Vector3( m_Scale, m_Scale, 1f);
		}

		// スキルムービー中に強制保持してたらドロップ処理
		if ( s_NowDragging && SkillMovieController.instance.Playing )
		{
			// Because s_NowDragging is shared, every icon runs this; on icons that are not being
			// dragged it only clears nowPress, since pressState is false.
			OnDragDropRelease(null);
		}
	}

	void LateUpdate()
	{
		if(pressState)
		{
			// Also releases when all touches and mouse buttons are up or a movie plays, so a drag
			// is not left open when no release event arrives.
			if(Input.touchCount == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2)
			   || SkillMovieController.instance.Playing || StageMovieController.instance.Playing)		// タッチを離したのにOnDragDropReleaseが呼ばれずにダイアログ表示されたときのごまかし
			{
				OnDragDropRelease(null);
			}
		}
	}

	public void TerrainProperEffect(int value)
	{
		// Only results 1 and -1 show an effect; any other result leaves all terrain effects
		// hidden.
		switch ( UnitManager.Get_MapReasonableResult (value) )
		{
			// 戦場に出た場合上昇する
			case 1:
				_TerrainProperEffectObject_AuraMini.SetActive(true);
				break;
				// 戦場に出た場合減少する
			case -1:
				_TerrainProperEffectObject.SetActive(true);
				break;
		}
	}
}
