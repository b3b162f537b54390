/*
 * Shows a 3D preview of one unit inside a UI panel and lets the player switch outfit mode, play
 * motions and spin the model. OpenView or OpenShereView first sets the viewport on the controller
 * given to Initialize. SetParameter then destroys any previous model, and LoadingUnit builds an
 * avatar and asks UnitFactory for a preview model. The factory calls back into OnLoadUnitModel,
 * which parents the model to the controller's pivot, may show and refresh the popup buttons, and
 * starts the stored motion. _State follows this cycle for IsLoading and IsLoaded, and Initialize
 * must run before any open call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユニット模型ビューワー
/// </summary>
public class UnitModelView : MonoBehaviour
{
	/// <summary>
	/// Outfit used for the preview. Nude uses only the default inner layers. Personal adds the
	/// default head, upper and lower pieces. Equiped uses the unit's own weapon and owned cloths.
	/// </summary>
	public enum Mode
	{
		Nude,
		Personal,
		Equiped,
	}

	/// <summary>
	/// LoadingUnit sets Loading and OnLoadUnitModel sets Loaded. ReleaseModel returns the state to
	/// None, but only when a model existed.
	/// </summary>
	public enum State
	{
		None,
		Loading,
		Loaded,
	}

    /// <summary>
    /// Initialize sets its camera to _SourceCamera.
    /// </summary>
    [SerializeField]
    private UIAnchorTopOnly _AnchorTopOnly;

    /// <summary>
    /// OpenView hands these corner markers to SetViewPort; OpenShereView uses the smaller pair
    /// below instead.
    /// </summary>
    [SerializeField]
    private GameObject _TopLeft;

    [SerializeField]
    private GameObject _BottomRight;
	
	[SerializeField]
    private GameObject _TopLeftSmall;

    [SerializeField]
    private GameObject _BottomRightSmall;

    [SerializeField]
    private Camera _SourceCamera;

    /// <summary>
    /// CheckActionButtonActivate indexes this list 0 to 6, so it needs at least seven entries, in
    /// the order idle, relax idle, run, knockback, rolling, jump, celebration.
    /// </summary>
    [SerializeField]
    private List<UIButton> _ActionButtonList;

    [SerializeField]
    private UIButton _NudeButton;

    [SerializeField]
    private UIButton _EquipedButton;

    [SerializeField]
    private UIButton _PersonalButton;

    /// <summary>
    /// Popup that holds the mode and action buttons. OnLoadUnitModel shows it and, on a UI refresh,
    /// replays its slide from the tween's start.
    /// </summary>
    [SerializeField]
    private TweenPosition _PopupWindow;

    [SerializeField]
    private UISprite _Background;

    /// <summary>
    /// SetParameter leaves only the highlight for the current mode active.
    /// </summary>
    [SerializeField]
    private GameObject _HighlightPersonal;

    [SerializeField]
    private GameObject _HighlightEquiped;

    [SerializeField]
    private GameObject _HighlightNude;

    /// <summary>
    /// Looped from its start while a model loads and hidden again in OnLoadUnitModel.
    /// </summary>
    [SerializeField]
    private TweenAlpha _WaitingCursor;

    /// <summary>
    /// Preview model owned by this view. ReleaseModel destroys it before each new load and on
    /// destroy.
    /// </summary>
    private GameObject _ModelInstance;
    private Unit _ActiveUnit;
    /// <summary>
    /// Motion that is replayed when a new model finishes loading.
    /// </summary>
    private UnitAnimationType _AnimationType = UnitAnimationType.IdleRelax;
	private string _AnimationString = string.Empty;
	private State _State = State.None;
	private Mode _ViewMode = Mode.Nude;
	private UnitViewMode _UnitViewMode = UnitViewMode.Simple;
    /// <summary>
    /// SetParameter stores these flags so the asynchronous load callback knows whether to show the
    /// popup, and whether to re-check the buttons and replay the slide.
    /// </summary>
    private bool _IsUIReflesh = false;
    private bool _IsViewPopup = false;

    /// <summary>
    /// Set by Initialize. OpenView and OpenShereView stop early while it is null, and the load
    /// callback and OnDrag use its ModelPivot.
    /// </summary>
    private UnitModelViewController _UIViewer = null;

    /// <summary>
    /// Destroys the preview model together with this component so the model does not outlive the
    /// view.
    /// </summary>
    void OnDestroy()
    {
        ReleaseModel();
    }

    /// <summary>
    /// Builds an Avatar for the chosen mode and starts an asynchronous preview load; the result
    /// comes back through OnLoadUnitModel. The state is set to Loading before branching, and each
    /// branch shows the waiting cursor just before it calls the factory.
    /// </summary>
    void LoadingUnit( Unit unit, Mode viewMode )
    {
        _State      = State.Loading;
        _ViewMode   = viewMode;
		switch( viewMode )
		{
			case Mode.Equiped:
			{
				// The weapon comes from the player's own weapons. When the unit's weapon id is not
				// found there, the master search is given id 0.
				Weapon w = Player.SearchWeapon( unit.weapon );
				MstWeapon.Param wmParam = MstWeapon.instance.Search( w != null ? w.mst_id : 0 );
				
				Avatar avatar = new Avatar();
				MstDefaultAvatar.Param DefaultParam = MstDefaultAvatar.instance.Search( unit.mst_id );
				if( DefaultParam != null )
				{
					// In this mode the inner layers are passed by id together with their slot
					// type, rather than looked up as MstAvatar params as in the other modes.
					avatar.Add(DefaultParam.innerUpper,1,AvatarType.Upper );
					avatar.Add(DefaultParam.innerDowner,1,AvatarType.Downer );
				}
				if( unit.cloths != null )
				{
					for( int i = 0; i < unit.cloths.Length; ++i )
					{
						Cloth c = Player.SearchCloth(unit.cloths[i]);
						if( c == null ) continue;
						MstAvatar.Param amParam = MstAvatar.instance.Search(c != null ? c.mst_id : 0);
						// Ids in unit.cloths that the player does not own are skipped.
						avatar.Add(amParam, c.level);
					}
				}
				_WaitingCursor.ResetToBeginning();
				_WaitingCursor.Play(true);
				_WaitingCursor.gameObject.SetActive(true);
				UnitFactory.instance.CreateUnitForPreview( 
                    unit.mst_id, 
                    Vector3.zero, 
                    Quaternion.identity, 
                    false,
					wmParam,
					avatar,
					OnLoadUnitModel);
			}
				break;
			
			// Nude and Personal both use the master unit's default weapon rather than the owned
			// one. They look up the default avatar pieces as MstAvatar params and skip any that
			// are not found.
			default:
			{
				MstUnit.Param mParam = MstUnit.instance.Search( unit.mst_id );
				MstWeapon.Param wmParam = MstWeapon.instance.Search( mParam.weapon );
				Avatar avatar = new Avatar();
				MstDefaultAvatar.Param DefaultParam = MstDefaultAvatar.instance.Search( unit.mst_id );

				if( viewMode == Mode.Nude )
				{
					print( " ++++++++++ Mode_Nude " );
					
					if( DefaultParam != null )
					{
						MstAvatar.Param innerUpper = MstAvatar.instance.Search( DefaultParam.innerUpper );
						MstAvatar.Param innerDowner = MstAvatar.instance.Search( DefaultParam.innerDowner );
						if( innerUpper != null ) avatar.Add( innerUpper, 1 );
						if( innerDowner != null ) avatar.Add( innerDowner, 1 );
					}
					
					_WaitingCursor.ResetToBeginning();
					_WaitingCursor.Play(true);
					_WaitingCursor.gameObject.SetActive(true);
					UnitFactory.instance.CreateUnitForPreview( 
                        unit.mst_id, 
                        Vector3.zero, 
                        Quaternion.identity, 
                        false,
                        wmParam,
                        avatar,
                        OnLoadUnitModel);
				}
				else if( viewMode == Mode.Personal )
				{
					print( " ++++++++++ Mode_Personal " );
					
					if( DefaultParam != null )
					{
						MstAvatar.Param innerUpper = MstAvatar.instance.Search( DefaultParam.innerUpper );
						MstAvatar.Param innerDowner = MstAvatar.instance.Search( DefaultParam.innerDowner );
						// Personal adds head, upper and lower pieces from the default avatar to
						// the two inner layers that Nude also uses.
						MstAvatar.Param head = MstAvatar.instance.Search( DefaultParam.head );
						MstAvatar.Param upper = MstAvatar.instance.Search( DefaultParam.upper );
						MstAvatar.Param downer = MstAvatar.instance.Search( DefaultParam.downer );
						if( innerUpper != null ) avatar.Add( innerUpper, 1 );
						if( innerDowner != null ) avatar.Add( innerDowner, 1 );
						if( head != null ) avatar.Add( head, 1 );
						if( upper != null ) avatar.Add( upper, 1 );
						if( downer != null ) avatar.Add( downer, 1 );
					}
					
					_WaitingCursor.ResetToBeginning();
					_WaitingCursor.Play(true);
					_WaitingCursor.gameObject.SetActive(true);
					UnitFactory.instance.CreateUnitForPreview( 
                        unit.mst_id, 
                        Vector3.zero, 
                        Quaternion.identity, 
                        false,
                        wmParam,
                        avatar,
                        OnLoadUnitModel);
				}
			}
				break;
		}
	}
	
	/// <summary>
	/// Factory callback. When uc is null no model is placed, but the cursor is still hidden and the
	/// state still becomes Loaded, so IsLoading clears either way.
	/// </summary>
	void OnLoadUnitModel( UnitController uc )
	{
		if( uc != null )
		{
			_ModelInstance = uc.gameObject;
			// Parenting the model to the pivot and zeroing its local transform puts it at the
			// pivot's origin, so OnDrag's rotation of the pivot spins the model in place.
			_ModelInstance.transform.parent = _UIViewer.ModelPivot.transform;
			_ModelInstance.transform.localPosition = Vector3.zero;
			_ModelInstance.transform.localScale = Vector3.one;
			_ModelInstance.transform.localRotation = Quaternion.identity;

            if (_IsViewPopup)
            {
                _PopupWindow.gameObject.SetActive(true);
            }
            // On a refresh the buttons are re-checked against the new model. The popup is moved to
            // the tween's start before replaying so that it slides in again.
            if (_IsUIReflesh)
            {
                _PopupWindow.gameObject.SetActive(true);
                CheckViewModeButtonActivate();
                CheckActionButtonActivate();
                _PopupWindow.transform.localPosition = new Vector3(0, _PopupWindow.from.y, 0);
                _PopupWindow.ResetToBeginning();
                _PopupWindow.PlayForward();
                
            }
            // Replays the stored motion on the new model.
            ChangeAnimaion( _AnimationType );
        }
		
		_WaitingCursor.gameObject.SetActive(false);
		_State = State.Loaded;
	}
    
    /// <summary>
    /// Enables the button's collider only when the clip exists, and sets the button's caption.
    /// Turning the object off and on makes its OnEnable run again, so the button can pick up the
    /// new collider state.
    /// </summary>
    void SetActionButtonActivate( AnimationClip ac, int index, string label )
    {
        if( ac != null )
        {
            _ActionButtonList[index].GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            _ActionButtonList[index].GetComponent<BoxCollider>().enabled = false;
        }
        _ActionButtonList[index].GetComponentInChildren<UILabel>().text = label;
        _ActionButtonList[index].gameObject.SetActive(false);
        _ActionButtonList[index].gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing while no model is loaded.
    /// </summary>
    void CheckActionButtonActivate()
    {
        if( _ModelInstance != null )
        {
            UnitController uc = _ModelInstance.GetComponent<UnitController>();
            
            SetActionButtonActivate( uc.normalMotion.idle,      0, "待機1" );
            SetActionButtonActivate( uc.normalMotion.idleRelax, 1, "待機2" );
            SetActionButtonActivate( uc.normalMotion.run,       2, "ダッシュ" );
            SetActionButtonActivate( uc.normalMotion.knockback, 3, "ダウン" );
            SetActionButtonActivate( uc.normalMotion.rolling,   4, "回避" );
            SetActionButtonActivate( uc.normalMotion.jump,      5, "ジャンプ" );
            SetActionButtonActivate( uc.normalMotion.celebration, 6, "勝利" );
        }
    }

    /// <summary>
    /// Personal and Equiped are clickable only for units whose master type is UnitType.Unit.
    /// Equiped is touched only in Default mode, because Initialize hides it in Simple mode. Nude
    /// stays shown for every type, which matches OpenView's switch to Nude for other types.
    /// </summary>
    void CheckViewModeButtonActivate()
    {
        MstUnit.Param mParam = MstUnit.instance.Search(_ActiveUnit.mst_id);

        _NudeButton.gameObject.SetActive(true);
        bool isUnit = mParam.type == UnitType.Unit;
        _PersonalButton.GetComponent<BoxCollider>().enabled = isUnit;
        _PersonalButton.gameObject.SetActive(false);
        _PersonalButton.gameObject.SetActive(true);

        if( _UnitViewMode == UnitViewMode.Default )
        {
            _EquipedButton.GetComponent<BoxCollider>().enabled = isUnit;
            _EquipedButton.gameObject.SetActive(false);
            _EquipedButton.gameObject.SetActive(true);
        }
    }

    /// -----------------------------------
    /// <summary>
    /// モデル演出
    /// </summary>
    public void ChangeAnimaion( UnitAnimationType type )
    {
        // The call is ignored when no model is loaded.
        if( _ModelInstance != null )
        {
            UnitController uc = _ModelInstance.GetComponent<UnitController>();
            _AnimationType = type;
            // The idle clip plays first as a fallback. Each case below replaces it only when its
            // own clip exists, so a missing clip leaves the unit idling with the 待機1 label.
            uc.anim.Play( Util.ClipName(uc.normalMotion.idle) );
            _AnimationType = UnitAnimationType.Idle;
            _AnimationString = "待機1";
            switch( type )
            {
                case UnitAnimationType.Idle:
                {
                }
                break;
                
                case UnitAnimationType.IdleRelax:
                {
                    if( uc.normalMotion.idleRelax != null )
                    {
                        uc.anim.Play( Util.ClipName(uc.normalMotion.idleRelax) );
                        _AnimationString = "待機2";
                    }
                }
                break;
                
                case UnitAnimationType.Run:
                {
                    if( uc.normalMotion.run != null )
                    {
                        uc.anim.Play( Util.ClipName(uc.normalMotion.run) );
                        _AnimationString = "ダッシュ";
                    }
                }
                break;
                
                case UnitAnimationType.Knockback:
                {
                    if( uc.normalMotion.knockback != null )
                    {
                        uc.anim.Play( Util.ClipName(uc.normalMotion.knockback) );
                        _AnimationString = "ダウン";
                    }
                }
                break;
                
                case UnitAnimationType.Rolling:
                {
                    if( uc.normalMotion.rolling != null )
                    {
                        uc.anim.Play( Util.ClipName(uc.normalMotion.rolling) );
                        _AnimationString = "回避";
                    }
                }
                break;
                
                case UnitAnimationType.Jump:
                {
                    if( uc.normalMotion.jump != null )
                    {
                        uc.anim.Play( Util.ClipName(uc.normalMotion.jump) );
                        _AnimationString = "ジャンプ";
                    }
                }
                break;
                
                case UnitAnimationType.Celebration:
                {
                    if( uc.normalMotion.celebration != null )
                    {
                        uc.anim.Play( Util.ClipName(uc.normalMotion.celebration) );
                        _AnimationString = "勝利";
                    }
                }
                break;
            }
            
            print( "change motion : " + _AnimationType );
        }
    }

	public Unit ActiveUnit{ get{ return _ActiveUnit; } }
	public UnitAnimationType ActiveAnimation{ get{ return _AnimationType; } }
	public string AnimationString{ get{ return _AnimationString; } }
    public GameObject TopLeft { get { return _TopLeft; } }
    public GameObject BottomRight { get { return _BottomRight; } }
    public bool IsLoading { get { return _State == State.Loading; } }
    public bool IsLoaded { get { return _State == State.Loaded; } }

    
    /// <summary>
    /// Must run before OpenView or OpenShereView. Simple mode hides the Equiped button and places
    /// the other two buttons at x = -80 and 80; other modes show Equiped and move the two buttons
    /// out to -130 and 130.
    /// </summary>
    public void Initialize( UnitModelViewController uiViewer, UnitViewMode unitMode )
    {
        _UIViewer = uiViewer;
        _UnitViewMode = unitMode;
        _AnchorTopOnly.uiCamera = _SourceCamera;
        if( unitMode == UnitViewMode.Simple )
        {
            _EquipedButton.gameObject.SetActive(false);
            _PersonalButton.transform.localPosition = new Vector3(-80, 0, 0);
            _NudeButton.transform.localPosition = new Vector3(80, 0, 0);
        }
        else
        {
            _EquipedButton.gameObject.SetActive(true);
            _PersonalButton.transform.localPosition = new Vector3(-130, 0, 0);
            _NudeButton.transform.localPosition = new Vector3(130, 0, 0);
        }
    }

    /// <summary>
    /// Opens the full view with the background and popup. isUIReflesh decides whether the buttons
    /// are re-checked and the popup replays its slide once the model loads.
    /// </summary>
    public void OpenView( Unit unit, Mode viewMode, bool isUIReflesh )
    {
        if( _UIViewer == null )
        {
            print( "Please call ahead Initialize." );
            return;
        }
        _UIViewer.SetViewPort( _SourceCamera, _TopLeft.transform, _BottomRight.transform );
        
        // illstをビュー用にしているとアニメーションモードが飛ばない問題があり、
        // 強制的にNudeに切り替えます。
        MstUnit.Param mParam = MstUnit.instance.Search( unit.mst_id );
        // Example: a unit whose master type is not UnitType.Unit, asked for in Personal mode, is
        // loaded as Nude.
        viewMode = mParam.type != UnitType.Unit ? Mode.Nude : viewMode;
        SetParameter( unit, viewMode, isUIReflesh, true );
        _Background.gameObject.SetActive( true );
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the compact share layout with the small corners, no background and no popup, and
    /// reuses the last view mode.
    /// </summary>
    public void OpenShereView( Unit unit )
    {
        if( _UIViewer == null )
        {
            print( "Please call ahead Initialize." );
            return;
        }
        _UIViewer.SetViewPort( _SourceCamera, _TopLeftSmall.transform, _BottomRightSmall.transform );

        SetParameter( unit, _ViewMode, false, false );
        _Background.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Reopens the view in the current mode with a UI refresh, so the buttons match the new unit.
    /// </summary>
    public void ChangeUnit( Unit unit )
    {
        OpenView( unit, _ViewMode, true );

        print( "ChangeUnit : " + unit.id );
    }

    /// <summary>
    /// Reloads the same unit in another mode. The popup is shown but its buttons are not re-checked
    /// and its slide is not replayed.
    /// </summary>
    public void ChangeMode( Mode viewMode )
    {
        OpenView( _ActiveUnit, viewMode, false );
    }

    /// <summary>
    /// Drops the old model, records the unit and the flags for the callback, and starts the load.
    /// It then hides the popup until the callback decides whether to show it, and lights only the
    /// highlight for viewMode.
    /// </summary>
    void SetParameter( Unit unit, Mode viewMode, bool isUIReflesh, bool isViewPopup )
    {
        ReleaseModel();

        _ActiveUnit = unit;
        _IsUIReflesh = isUIReflesh;
        _IsViewPopup = isViewPopup;
        LoadingUnit(unit, viewMode);
        _PopupWindow.gameObject.SetActive(false);
        _UIViewer.gameObject.SetActive(true);
        _HighlightNude.gameObject.SetActive( false );
        _HighlightPersonal.gameObject.SetActive( false );
        _HighlightEquiped.gameObject.SetActive( false );

        if( viewMode == Mode.Nude )
        {
            _HighlightNude.gameObject.SetActive( true );
        }
        else if( viewMode == Mode.Personal )
        {
            _HighlightPersonal.gameObject.SetActive( true );
        }
        else if( viewMode == Mode.Equiped )
        {
            _HighlightEquiped.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// The state goes back to None only when a model was present.
    /// </summary>
    private void ReleaseModel()
    {
        if( _ModelInstance != null )
        {
            _State = State.None;
            Destroy( _ModelInstance );
            _ModelInstance = null;
        }
    }

    /// <summary>
    /// Hides the viewer and destroys the model but leaves this object and its popup as they are;
    /// Close does the full teardown.
    /// </summary>
    public void CloseModelView()
    {
        if( _UIViewer != null )
        {
            _UIViewer.gameObject.SetActive(false);
        }
        ReleaseModel();
    }

    public void Close()
    {
        CloseModelView();
        _PopupWindow.gameObject.SetActive(false);
        _Background.gameObject.SetActive( false );
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A horizontal drag turns the pivot around Y against the drag direction. For example, moving
    /// 10 units right subtracts 10 degrees from its yaw.
    /// </summary>
    void OnDrag( Vector2 delta )
    {
        Vector3 rot = _UIViewer.ModelPivot.transform.localRotation.eulerAngles;
        rot.y += -delta.x;
        _UIViewer.ModelPivot.transform.localRotation = Quaternion.Euler( rot );
    }
}
