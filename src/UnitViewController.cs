/*
 * Drives the unit pickup screen. It switches between card, 3D model, share and full-card views and
 * cycles through the player's units. _IsScreenLock gates user actions: it is set when an open,
 * close or switch starts, and cleared by the fade tween callbacks or by Update once the visible
 * view reports IsLoaded. Initialize stores the background and model controller that later calls
 * use, so it comes before OpenUnitCardView. The owner GameObject is told by SendMessage when the
 * view changes and when the screen closes.
 */
using UnityEngine;

public class UnitViewController : MonoBehaviour
{
	[SerializeField] private UIPanel 			_Panel			= null;
	[SerializeField] private UnitCardView 		_CardView		= null;
	[SerializeField] private UnitModelView 		_ModelView		= null;
	[SerializeField] private UnitShereView 		_ShereView		= null;
	[SerializeField] private UnitCardFullView	_FullView		= null;
	
	[SerializeField] private GameObject 		_ChangeCard		= null;
	[SerializeField] private GameObject			_ChangeModel	= null;
		
	[SerializeField] private UILabel			_UnitTitle		= null;
	[SerializeField] private TweenPosition		_TitlePosition	= null;
	[SerializeField] private UILabel			_UnitName		= null;
	[SerializeField] private GameObject			_UnitInfoPanel	= null;
	[SerializeField] private UILabel			_InformationText= null;
	[SerializeField] private UIButton			_InformationButton = null;

	[SerializeField] private UIButton			_RightButton		= null;
	[SerializeField] private UIButton			_LeftButton		= null;
	
	[SerializeField] private UILabel			_IllustratorName	= null;
	[SerializeField] private GameObject		_SNSButton		= null;
		
	
	/// <summary>
	/// Simple mode hides the arrow buttons, refuses the equipped model view and opens the model
	/// view in personal mode. Detail mode allows all of these.
	/// </summary>
	private UnitViewMode						_ViewMode		= UnitViewMode.Detail;
	private GameObject 							_Owner			= null;
	
	/// <summary>
	/// While true, view switches and next/prev are ignored, which keeps a second request from
	/// starting before the current one has loaded or faded.
	/// </summary>
	private bool								_IsScreenLock	= false;
	         
	private MenuBackgroundController			_Background		= null;
	private UnitModelViewController				_ModelController;
		
	//ユニットビュー内の水晶玉の初期位置
	public Transform							TopLeft			{ get{ return _ModelView.TopLeft.transform; } }
	public Transform							BottomRight		{ get{ return _ModelView.BottomRight.transform; } }

	public void Initialize(MenuBackgroundController bg, UnitModelViewController modelView, UnitViewMode viewMode)
	{
		_Background			= bg;
		_ViewMode			= viewMode;
		_ModelController	= modelView;
		
		if (viewMode == UnitViewMode.Simple){
			_RightButton.gameObject.SetActive(false);
			_LeftButton.gameObject.SetActive(false);
		}
		// Depth 2 brings the barrack background camera forward for this screen. OnFadeOut puts it
		// back to -1.
		_Background.BarrackBackground.SetCameraDepth(2);
		_Background.NextBarrackType(MenuBackgroundController.BarrackType.Personal);
		_ModelView.Initialize(modelView, viewMode);
	}
	
	public void OpenUnitCardView(Unit unit, GameObject owner){
		_Owner			= owner;
		// The lock holds until OnFadeIn runs at the end of the fade-in, or until Update sees the
		// card loaded.
		_IsScreenLock	= true;
		
		SetUnitParameter(unit);
		_ModelView.Close();
		_ShereView.Close();
		_FullView.Close();
		_CardView.OpenCard(unit, true, true);
		
		ChangeButtonActivate(true);
		ChangeNextPrevButtonActivate(true);
		
		_UnitInfoPanel.SetActive(false);
		// Fades the panel from 0 to 1 over 0.2 s. The callback is named by string, so renaming
		// OnFadeIn would silently stop the unlock from this tween.
		TweenAlpha tween = TweenAlpha.Begin(_Panel.gameObject, 0.2f, 1.0f);
		tween.from				= 0.0f;
		tween.eventReceiver		= this.gameObject;
		tween.callWhenFinished	= "OnFadeIn";
		// The object is activated so the tween and Update can run.
		this.gameObject.SetActive(true);
	}
	
	private void SetUnitParameter(Unit unit){
		if (unit != null){
			MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
			_UnitName.text = mstUnit.name;
			_UnitTitle.text = mstUnit.title;
			
			// Restarts the title slide from its start, so every unit change replays it.
			_TitlePosition.ResetToBeginning();
			_TitlePosition.PlayForward();
		}
	}
	
	public void CloseUnitView(){
		_IsScreenLock		= true;
		
		_CardView.CloseCard();
		_ModelView.CloseModelView();
		_TitlePosition.PlayReverse();
		
		// Fades out over 0.25 s. OnFadeOut then closes every view and deactivates this object.
		TweenAlpha tween		= TweenAlpha.Begin(_Panel.gameObject, 0.25f, 0.0f);
		tween.eventReceiver		= this.gameObject;
		tween.callWhenFinished	= "OnFadeOut";
		print("+++++ OnCloseUnitView");
	}
	
	private void OnFadeIn(){
		_IsScreenLock	= false;
	}
	
	private void OnFadeOut(){
		_IsScreenLock	= false;
		
		_CardView.Close();
		_ModelView.Close();
		_ShereView.Close();
		
		// Restores the background camera's depth and a field of view of 60, undoing Initialize and
		// the widening that Update applies each frame.
		_Background.BarrackBackground.SetCameraDepth(-1);
		_Background.BarrackBackground.SourceCamera.fieldOfView = 60.0f;
		_Background.NextNormalType();
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Card view shows the switch-to-model button and the information button. Model view shows only
	/// the switch-to-card button.
	/// </summary>
	private void ChangeButtonActivate(bool isCardView){
		_ChangeCard.SetActive(!isCardView);
		_ChangeModel.SetActive(isCardView);
		_InformationButton.gameObject.SetActive(isCardView);
	}
	
	private void ChangeNextPrevButtonActivate(bool enable){
		if (_ViewMode == UnitViewMode.Detail){
			//ユニットビュー上のパーティー、キャラボタンのアクティブを変更する
			_RightButton.GetComponent<BoxCollider>().enabled = enable;
			_LeftButton.GetComponent<BoxCollider>().enabled = enable;
			
			// Deactivating and then reactivating the arrows makes their components run OnDisable
			// and OnEnable again after the collider change.
			_RightButton.gameObject.SetActive(false);
			_LeftButton.gameObject.SetActive(false);
			_RightButton.gameObject.SetActive(true);
			_LeftButton.gameObject.SetActive(true);
		}
	}
		
	private void ChangeActivate_Card(){
		_ShereView.Close();
		_ModelView.Close();
		ChangeButtonActivate(true);
	}
	
	private void ChangeActivate_Model(){
		_ShereView.Close();
		_CardView.Close();
		ChangeButtonActivate(false);
	}
	
	private void ChangeUnit(Unit nextUnit){
		MstUnit.Param mstUnit = MstUnit.instance.Search(nextUnit.mst_id);
		print("ChangeUnit/next : "+nextUnit.id+" mstUnit : "+mstUnit.name);
		
		_IsScreenLock	= true;
		// The change goes to whichever view is visible. Update clears the lock once that view
		// reports IsLoaded.
		if (_CardView.gameObject.activeSelf){
			_CardView.ChangeUnit(nextUnit);
		}else{
			_ModelView.ChangeUnit(nextUnit);
		}
	}
	
	private void Update(){
		if (_IsScreenLock){
			// The model view is checked only when the card is hidden, so only the visible view
			// clears the lock.
			if (_CardView.gameObject.activeSelf && _CardView.IsLoaded){
				_IsScreenLock		= false;
			}else if(!_CardView.gameObject.activeSelf && _ModelView.IsLoaded){
				_IsScreenLock		= false;
			}
		}
		
		// Keeps the background's field of view 10 degrees wider than the model camera's every
		// frame. For example, a model FOV of 30 gives a background FOV of 40.
		if (_Background != null && _ModelController != null){
			_Background.BarrackBackground.SourceCamera.fieldOfView =
			_ModelController.SourceCamera.fieldOfView + 10.0f;
		}
	}
	
	public void OnChangeNudeModelView(){
		if (_IsScreenLock == false){
			_IsScreenLock = true;
			ChangeActivate_Model();
			_ModelView.ChangeMode(UnitModelView.Mode.Nude);
		}
	}

	public void OnChangePersonalModelView(){
		if (_IsScreenLock == false){
			_IsScreenLock = true;
			ChangeActivate_Model();
			_ModelView.ChangeMode(UnitModelView.Mode.Personal);			
		}
	}

	public void OnChangeEquipedModelView(){
		// The equipped model is refused in Simple mode as well as while the screen is locked.
		if (_IsScreenLock == false && _ViewMode == UnitViewMode.Detail){
			_IsScreenLock = true;
			ChangeActivate_Model();
			_ModelView.ChangeMode(UnitModelView.Mode.Equiped);
		}
	}
	
	public void OnChangeCardView(){
		if (_IsScreenLock == false){
			_IsScreenLock = true;
			// The card opens on the model view's current unit, so it keeps whichever unit was
			// reached by browsing in the model view.
			_CardView.OpenCard(_ModelView.ActiveUnit, true, true);			
			ChangeActivate_Card();
			ChangeNextPrevButtonActivate(true);
			
			if (_Owner != null){
				_Owner.SendMessage("OnChangePickupCardView", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void OnChangeModelView(){
		if (_IsScreenLock == false){
			_IsScreenLock = true;

			// Simple mode opens the personal model and Detail mode opens the equipped model, both
			// with the card's current unit.
			if (_ViewMode == UnitViewMode.Simple){
				_ModelView.OpenView(_CardView.ActiveUnit, UnitModelView.Mode.Personal, true);
			}else{
				_ModelView.OpenView(_CardView.ActiveUnit, UnitModelView.Mode.Equiped, true);
			}
			
			ChangeActivate_Model();
			ChangeNextPrevButtonActivate(true);
			_Background.BarrackBackground.SetCameraDepth(2);
			_Background.NextBarrackType(MenuBackgroundController.BarrackType.Personal);
			
			if (_Owner != null){
				_Owner.SendMessage("OnChangePickupModelView", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void OnChangeNextUnit(){
		if (_IsScreenLock == true){
			print("+++++ Next : lock = "+_IsScreenLock);
			return;
		}
		
		// The current unit comes from whichever view is visible, because each view tracks its own
		// ActiveUnit.
		Unit unit = (_CardView.gameObject.activeSelf)
					? _CardView.ActiveUnit
					: _ModelView.ActiveUnit;
		
		Unit nextUnit = unit;
		// UnitIDs is searched first and BilletIDs only if the unit is not in it. The index wraps:
		// in a list of 5, index 4 moves to 0.
		int activeIndex = MenuGameData.GetInstance().UnitIDs.IndexOf(unit.id);
		if (activeIndex >= 0){
			int nextIndex = 	(MenuGameData.GetInstance().UnitIDs.Count <= (activeIndex + 1))
								? 0
								: activeIndex + 1;
								
			nextUnit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[nextIndex]);
			ChangeUnit(nextUnit);
		}else{
			activeIndex = MenuGameData.GetInstance().BilletIDs.IndexOf(unit.id);
			if (activeIndex >= 0){
				int nextIndex = 	(MenuGameData.GetInstance().BilletIDs.Count <= (activeIndex + 1))
									? 0
									: activeIndex + 1;
									
				nextUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[nextIndex]);
				ChangeUnit(nextUnit);
			}
		}
		
		// If the unit is in neither list, nextUnit stays the current unit, so only the name and
		// title are refreshed.
		SetUnitParameter(nextUnit);
	}
	
	public void OnChangePrevUnit(){
		if (_IsScreenLock == true){
			print("+++++ Prev : lock = "+_IsScreenLock);
			return;
		}
		
		Unit unit = (_CardView.gameObject.activeSelf)
					? _CardView.ActiveUnit
					: _ModelView.ActiveUnit;

		Unit nextUnit = unit;
		int activeIndex = MenuGameData.GetInstance().UnitIDs.IndexOf(unit.id);
		if (activeIndex >= 0){
			// Moving back from index 0 wraps to Count - 1. In a list of 5, that is index 4.
			int nextIndex = 	(activeIndex - 1) >= 0
								? activeIndex - 1
								: MenuGameData.GetInstance().UnitIDs.Count - 1;
								
			nextUnit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[nextIndex]);
			ChangeUnit(nextUnit);
		}else{
			activeIndex = MenuGameData.GetInstance().BilletIDs.IndexOf(unit.id);
			if (activeIndex >= 0){
				int nextIndex = 	(activeIndex - 1) >= 0
									? activeIndex - 1
									: MenuGameData.GetInstance().BilletIDs.Count - 1;
									
				nextUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[nextIndex]);
				ChangeUnit(nextUnit);
			}
		}
		
		SetUnitParameter(nextUnit);
	}
	
	public void OnPlayAnimation(){
		print("+++ PlayAnimation");
		// Moves to the animation type whose enum value is one higher than the current one.
		_ModelView.ChangeAnimaion(	(UnitAnimationType)((int)_ModelView.ActiveAnimation + 1));
	}
	
	public void OnChangeAnimation(){
		// The animation type is the index stored on the pressed button's UIButtonCategoryIndex.
		print((UnitAnimationType)UIButton.current.GetComponent<UIButtonCategoryIndex>().Index);
		_ModelView.ChangeAnimaion((UnitAnimationType)UIButton.current.GetComponent<UIButtonCategoryIndex>().Index);
	}
	
	public void OnShareClicked(){
		print("+++++ OnShareClicked");
		// Share uses the visible view's unit for both the card and the model. The arrow colliders
		// are disabled while sharing.
		if (_CardView.gameObject.activeSelf){
			_CardView.OpenShere(_CardView.ActiveUnit);
			_ModelView.OpenShereView(_CardView.ActiveUnit);
		}else{
			_CardView.OpenShere(_ModelView.ActiveUnit);
			_ModelView.OpenShereView(_ModelView.ActiveUnit);
		}
		ChangeNextPrevButtonActivate(false);
		_ShereView.Open();
	}
	
	public void OnInformationClicked(){
		
		// Acts as a toggle. Opening builds the text from lv1, then adds lvMax once the unit
		// reaches its max level and limitBreakMax once it reaches its limit-break level, each
		// after a blank line.
		if (_UnitInfoPanel.activeSelf == false){
			int unitID = _CardView.ActiveUnit.mst_id;
			MstUnitText.Param param = MstUnitTextManager.GetParam(unitID);
			if (param != null)
			{
				int maxLevel = MstUnitManager.GetMaxLevel(unitID);
				int limitBreakLevel = MstUnitManager.GetLimitBreakLevel(unitID);
				// A maxLineCount of 0 lets the label grow to as many lines as the text needs.
				_InformationText.maxLineCount      = 0;
				_InformationText.text              = param.lv1;
				
				if (maxLevel <= _CardView.ActiveUnit.level)
				{
					_InformationText.text 		  += ("\n\n" + param.lvMax);
				}
				
				if (limitBreakLevel <= _CardView.ActiveUnit.level)
				{
					_InformationText.text 		  += ("\n\n" + param.limitBreakMax);
				}
				
				// An illustrator of "-" is treated the same as no illustrator, and the label is
				// cleared.
				if (string.IsNullOrEmpty(param.illustrator) == false && param.illustrator != "-"){
					_IllustratorName.text = "イラストレーター："+param.illustrator;
				}else{
					_IllustratorName.text = string.Empty;
				}
			}
			_UnitInfoPanel.SetActive(true);
		}else{
			_UnitInfoPanel.SetActive(false);
		}
	}
	
	public void OnUnitCardClicked(){
		// The card is hidden while the full view is open. The close button brings it back before
		// closing the screen.
		_CardView.gameObject.SetActive(false);
		_FullView.Open(_CardView.ActiveUnit);
	}
	
	public void OnCloseUnitPickupViewClick(){
		// When the full view is open, the first close press only leaves the full view. A second
		// press closes the whole screen.
		if (_FullView.gameObject.activeSelf){
			_FullView.Close();
			_CardView.gameObject.SetActive(true);
		}else{
			CloseUnitView();
			if (_Owner != null){
				// The unit id sent to the owner comes from whichever view is visible, so the owner
				// learns which unit the player ended on.
				long unitID = (_CardView.gameObject.activeSelf)
							? _CardView.ActiveUnit.id
							: _ModelView.ActiveUnit.id;
				
				print("unitid : "+unitID);					
				_Owner.SendMessage("OnCloseUnitPickupViewClick", unitID, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
