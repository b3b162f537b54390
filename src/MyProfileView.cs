/*
 * Shows and edits the player's own profile: on page in it fills labels from Player.user and master
 * data, computes rank progress, loads the favorite card and the five editable word fields, and,
 * when the leader unit is found, requests a dressed 3D preview that arrives through
 * OnLoadUnitModel. Each word field is posted only when its text differs from the value ResetInput
 * recorded; on success Player.user is updated and ResetInput runs again, which moves that
 * baseline. Renaming fetches the cost, opens a dialog, and posts the change from a coroutine.
 * Tapping the model plays a random motion, dragging rotates it, and page out stops the motion
 * coroutine and destroys the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static JsonRpc;

public class MyProfileView : SubPageContent
{
	[SerializeField] private MyRoomTop					_MyRoomTop;
	[SerializeField] private PrizmUnitCard				_FavoriteCard;
	[SerializeField] private UILabel					_UserName;
	[SerializeField] private UILabel					_UserRank;
	[SerializeField] private UISprite					_UserRankBar;
	[SerializeField] private UILabel					_UserID;
	[SerializeField] private UILabel					_Lastupdate;
	[SerializeField] private UILabel					_FriendCount;
	[SerializeField] private UILabel					_MaxFriendCount;
	[SerializeField] private UILabel					_HighestRank;
	[SerializeField] private UIInput					_InputProfile;
	[SerializeField] private UIInput					_InputEntry;
	[SerializeField] private UIInput					_InputSkill;
	[SerializeField] private UIInput					_InputHelp;
	[SerializeField] private UIInput					_InputDead;
	[SerializeField] private UnitModelViewController	_ModelController;

	private GameObject				_ModelInstance;
	private UnitController			_UnitController;
	private Coroutine				_AnimationCoroutine;
	/// <summary>
	/// True while a tap motion plays, so further taps are ignored until OnAnimationStop clears it.
	/// </summary>
	private bool					_IsAnimPlaying;

	private	string	_RegisteredProfile	=	string.Empty;
	private	string	_RegisteredEntry	=	string.Empty;
	private	string	_RegisteredSkill	=	string.Empty;
	private	string	_RegisteredHelp		=	string.Empty;
	private	string	_RegisteredDead		=	string.Empty;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_UserName.text = string.IsNullOrEmpty(Player.user.name) ?
			"no name" : Player.user.name;

		_UserRank.text = Player.user.level.ToString();

		// プレイヤーランク進捗バー
		if(_UserRankBar != null){
			// Level is clamped to at least 1. Progress is exp above this level's threshold over
			// the gap to the next, e.g. thresholds 100 and 250 with exp 160 give 60/150 = 0.4; a
			// gap of 0 or less gives 0.
			int level = Player.user.level <= 0 ? 1 : Player.user.level;
			float current = Player.user.exp - MstUserLevelExp.instance.Search(level).exp;
			float max = MstUserLevelExp.instance.Search(level+1).exp - MstUserLevelExp.instance.Search(level).exp;
			_UserRankBar.fillAmount = max > 0 ? current/max : 0;

		}

		_UserID.text = Player.cuid.ToString();
		// Shows the time elapsed from the last login to now as text.
		_Lastupdate.text = PlayerUtils.DifferenceTimeString( Player.user.logged_in_at, DateTimeOffset.UtcNow );
		// 所持上限
		MstUserLevelExp.Param levelParam = MstUserLevelExp.instance.Search(Player.user.level);
		// Shows the current friend count against the friend cap for the player's current level.
		_FriendCount.text = MenuGameData.GetInstance().FriendIDs.Count.ToString();
		_MaxFriendCount.text = levelParam.maxFriend.ToString();

		//自己最高ランキング
		if(_HighestRank!=null){
			// A ranking of 0 or below shows a dash instead of a rank.
			_HighestRank.text = Player.user.past_ranking <= 0 ? " ― 位" : Player.user.past_ranking + "位";
		}

		ResetInput(); // 入力エリア拡大版

		Unit unit = Player.SearchUnit(Player.user.leader_unit_id);
		
		// With no leader unit, or one whose mst_id is 0 or below, master unit 1 is used, so the
		// card always loads; the 3D model below needs a real unit.
		int favoriteID = unit != null && unit.mst_id > 0 ?
			unit.mst_id :
			1; // モンスター娘 てっくん に対応
		
		
		MstUnit.Param unitParam = MstUnit.instance.Search(favoriteID);
		
		// カードは常に生成
		_FavoriteCard.LoadCard( unitParam );
		
		
		//ユニットを表示
		if(unit!=null){
			
			Weapon weapon = Player.SearchWeapon(unit.weapon);
			// With no weapon found, master id 0 is searched.
			MstWeapon.Param weaponParam = MstWeapon.instance.Search(weapon==null?0:weapon.mst_id);
			Avatar avatar = new Avatar();
			
			// デフォルトアバターも追加しておく。
			MstDefaultAvatar.Param def_param = MstDefaultAvatar.instance.Search(unit.mst_id);
			// Default inner upper and lower avatars are added at level 1 before the unit's own
			// clothes.
			if( def_param != null ){
				avatar.Add( def_param.innerUpper, 1, AvatarType.Upper ); // デフォルトアバター上半身追加
				avatar.Add( def_param.innerDowner, 1, AvatarType.Downer ); // デフォルトアバター下半身追加
			}

			// 着替えるやつら
			if(unit.cloths!=null){
				
				foreach(long avatar_id in unit.cloths){
					
					Cloth cloth = Player.SearchCloth( avatar_id );
					// Cloth ids that do not resolve to an owned cloth are skipped.
					if( cloth == null ) continue;
					MstAvatar.Param avatarParam = MstAvatar.instance.Search( cloth == null ? 0 : cloth.mst_id );
					avatar.Add( avatarParam, cloth.level );
				}
			}
			
			// Loads asynchronously; the model is parented only when OnLoadUnitModel receives a
			// non-null controller.
			UnitFactory.instance.CreateUnitForPreview(
				unit.mst_id, Vector3.zero, Quaternion.identity,
				false, weaponParam, avatar,
				OnLoadUnitModel
			);
			
			_IsAnimPlaying = false;
		}
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		ReleaseModel();
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
	}

	private void OnLoadUnitModel(UnitController uc)
	{
		if(uc != null)
		{
			_UnitController = uc;
			_ModelInstance = uc.gameObject;
			// Parented to the pivot with its local transform reset, so it sits at the pivot origin
			// and turns when OnDrag rotates the pivot.
			_ModelInstance.transform.parent = _ModelController.ModelPivot.transform;
			_ModelInstance.transform.localPosition = Vector3.zero;
			_ModelInstance.transform.localScale = Vector3.one;
			_ModelInstance.transform.localRotation = Quaternion.identity;
		}
	}
	
	private void ReleaseModel()
	{
		// Stops any running tap motion before the model it drives is destroyed.
		if(_AnimationCoroutine != null)
		{
			StopCoroutine(_AnimationCoroutine);
		}
		if(_ModelInstance != null)
		{
			GameObject.Destroy(_ModelInstance);
			_ModelInstance = null;
			_UnitController = null;
		}
	}

	// プロフィール・一言入力する用のテキストやら
	public UIInputSupporter _Profile_InputSupporter;
	public UIInputSupporter _Entry_InputSupporter;
	public UIInputSupporter _Skill_InputSupporter;
	public UIInputSupporter _Help_InputSupporter;
	public UIInputSupporter _Dead_InputSupporter;

	// 入力ボックスを初期化して自分のプロフィール情報を代入する
	private void	ResetInput()
	{
		// Labels are loaded from Player.user, then copied into the _Registered fields, which are
		// the baseline PostWriteProfileWord compares against.
		_InputProfile.label.text 	= Player.user.comment;
		_InputEntry.label.text		= Player.user.entry_words;
		_InputSkill.label.text		= Player.user.skill_words;
		_InputHelp.label.text		= Player.user.help_words;
		_InputDead.label.text		= Player.user.death_words;

		// 入力しちゃいけんわ
		_RegisteredProfile	= _InputProfile.label.text;
		_RegisteredEntry	= _InputEntry.label.text;
		_RegisteredSkill	= _InputSkill.label.text;
		_RegisteredHelp		= _InputHelp.label.text;
		_RegisteredDead		= _InputDead.label.text;

		// ネットワーク更新ウィンドウが出たときに消えるようにデフォルトメッセージを入れる
		_Profile_InputSupporter._DefaultMessage	= Player.user.comment;
		_Entry_InputSupporter._DefaultMessage	= Player.user.entry_words;
		_Skill_InputSupporter._DefaultMessage	= Player.user.skill_words;
		_Help_InputSupporter._DefaultMessage	= Player.user.help_words;
		_Dead_InputSupporter._DefaultMessage	= Player.user.death_words;

	}
	private	void	PostWriteProfileWord(ProfileWordsType wordsType, UIInput input, string registeredString)
	{
		// Unchanged text sends no request and only logs.
		if(input.label.text != registeredString)
		{
			// もし前回もってきた文章と違うなら、submitかけます
			string text = input.label.text;
			// The sent text is kept in a local so the callback stores exactly what was posted.
			MenuNetworkManager.PostWriteProfile(this.gameObject, wordsType, input.label.text, (ProfileWordsRes res) => {
				
				// 代入する
				switch(wordsType)
				{
					// Each case stores the posted text in Player.user and clears its input;
					// ResetInput then reloads the labels and the baseline from Player.user.
					case ProfileWordsType.Comment	:
						Player.user.comment	= text;
						_InputProfile.value	= string.Empty;
					break;

					case ProfileWordsType.Entry		:
						Player.user.entry_words = text;
						_InputEntry.value		= string.Empty;
					break;

					case ProfileWordsType.Skill		:
						Player.user.skill_words = text;
						_InputSkill.value		= string.Empty;
					break;

					case ProfileWordsType.Help		:
						Player.user.help_words	= text;
						_InputHelp.value		= string.Empty;
					break;

					case ProfileWordsType.Death		:
						Player.user.death_words = text;
						_InputDead.value		= string.Empty;
					break;
				}
				// 結果をだす
				ResetInput();

			});
		}
		else
		{
			Debug.Log("***** can't write.");
		}
	
	}

	public void OnProfileCommentWriting()
	{
		// Each of the five fields is checked on its own, so one call sends between zero and five
		// requests.
		SetProfileCommentWriting();
		OnEntryCommentWriting();
		OnSkillCommentWriting();
		OnHelpCommentWriting();
		OnDeadCommentWriting();
	}

	public void SetProfileCommentWriting()
	{
		Debug.Log("Profile : " + _InputProfile.label.text);
		PostWriteProfileWord(ProfileWordsType.Comment, _InputProfile, _RegisteredProfile);
	}

	public void OnEntryCommentWriting()
	{
		Debug.Log("Entry : " + _InputEntry.label.text);
		PostWriteProfileWord(ProfileWordsType.Entry, _InputEntry, _RegisteredEntry);
	}

	public void OnSkillCommentWriting()
	{
		Debug.Log("Skill : " + _InputSkill.label.text);
		PostWriteProfileWord(ProfileWordsType.Skill, _InputSkill, _RegisteredSkill);
	}

	public void OnHelpCommentWriting()
	{
		Debug.Log("Help : " + _InputHelp.label.text);
		PostWriteProfileWord(ProfileWordsType.Help, _InputHelp, _RegisteredHelp);
	}

	public void OnDeadCommentWriting()
	{
		Debug.Log("Dead : " + _InputDead.label.text);
		PostWriteProfileWord(ProfileWordsType.Death, _InputDead, _RegisteredDead);
	}

	// 名前入力
	public void OnRenameWriting()
	{	
		// Online, the rename cost comes from the server first; offline, the dialog opens with cost
		// 0, and OnRenameOK then ignores the result.
		if(!Player.offline){
			MenuNetworkManager.PostChangename(
				this.gameObject,
				(ChangenameRes res) => {
			
					RenameDialog.Open(
						res.need_vel,
						PopupDialogBase.MotionType.ScalingV, 0.15f, Vector3.zero,
						this.gameObject, "OnRenameOK", string.Empty
					);


				}
			);
		}
		else
		{
			RenameDialog.Open(
				0,
				PopupDialogBase.MotionType.ScalingV, 0.15f, Vector3.zero,
				this.gameObject, "OnRenameOK", string.Empty
			);
		}

	}
	private void OnRenameOK(GameObject go)
	{
		// Name and cost are read from the dialog object that invoked this callback.
		string name = go.GetComponent<RenameDialog>().InputName;
		int vel = go.GetComponent<RenameDialog>().UseVel;

		// これ以上ないのでオフラインなら無視の方向で…
		if(!Player.offline){
			StartCoroutine( WaitChangenameExecute(name,vel) );
		}
	}

	private System.Collections.IEnumerator WaitChangenameExecute(string newUserName, int useVel){

		// The connecting indicator shows for a fixed one-second wait and is hidden before the
		// request is sent.
		WaitingAnimation.instance.SetConnecting( true );
		yield return new WaitForSeconds(1);
		WaitingAnimation.instance.SetConnecting( false );

			MenuNetworkManager.PostChangenameExecute(
				this.gameObject,
				useVel,
				newUserName,
				(ChangenameExecuteRes res) => {
					// The label is refreshed from Player.user.name, not from the requested name.
					_UserName.text = string.IsNullOrEmpty(Player.user.name) ? "no name" : Player.user.name;
					MessageDialog.OpenOK("確認", "名前を変更しました。", 0.15f, this.gameObject, "OnRenameSuccess");
				}
			);
	}

	// 名前入力 成功時
	private void OnRenameSuccess()
	{
		Debug.Log("OnRenameSuccess");
	}

	//　初めてのユニット のアニメーと再生
	public void OnModelTap()
	{
		if(_UnitController != null && !_IsAnimPlaying)
		{
			// Range with int bounds excludes 3, so rand is 0, 1 or 2: celebration, jump or
			// knockback.
			int rand = UnityEngine.Random.Range(0,3);
			AnimationClip motion = null;
			
			if(rand==0){
				motion = _UnitController.normalMotion.celebration;
			}else
			if(rand==1){
				motion = _UnitController.normalMotion.jump;
			}
			else{
				motion = _UnitController.normalMotion.knockback;
			}
			
			// A missing clip leaves the flag false, so the next tap can try again.
			if(motion!=null)
			{
				_UnitController.anim.CrossFade(Util.ClipName(motion));
				// The coroutine waits for the clip's length, then returns to idle.
				_AnimationCoroutine = StartCoroutine(OnAnimationStop(motion.length));
				_IsAnimPlaying = true;
			}
		}
	}

	private IEnumerator OnAnimationStop(float clip_length)
	{
		yield return new WaitForSeconds(clip_length);
		
		// The model may have been released during the wait, in which case nothing is played.
		if(_UnitController != null)
		{
			_UnitController.anim.CrossFade(Util.ClipName(_UnitController.normalMotion.idle));
			_IsAnimPlaying = false;
		}
	}

	private void OnDrag(Vector2 delta)
	{
		// Only yaw changes: a drag with delta.x of 10 turns the pivot by -10 degrees about Y.
		Vector3 rot_angle = _ModelController.ModelPivot.transform.localRotation.eulerAngles;
			 	rot_angle.y += -delta.x;
		_ModelController.ModelPivot.transform.localRotation = Quaternion.Euler(rot_angle);
	}
}
