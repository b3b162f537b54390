/*
 * Runs the first-time character choice scene. Start resets the gauge, masks the screen and, once
 * UnitDatabase has initialized, runs Loading, which places a background and two preview units
 * (master ids 10 and 9) at scene anchors. The click handlers store the choice in m_SelectUnit,
 * enable the decision button and start jump or idle motions, while Update eases the chosen model
 * forward each frame. Decision signs up with the chosen gender, then Login or EasyDebugLogin signs
 * in and ToMenu plays a celebration; Update loads HomeMenu once that clip ends. OnError turns the
 * colliders back on so the player can try again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InitialAvatarSelectController : MonoBehaviour
{
	public UILabel m_Label;
	
	public string m_FemaleMessage;
	public string m_MaleMessage;

	public GameObject m_DecisionButton;
	
	public GameObject m_ButtonFemale;
	public GameObject m_ButtonMale;
	
	public GameObject m_FemaleEmp;
	public GameObject m_MaleEmp;

	public ProgressGauge	m_ProgressBar;
	
	public GameObject m_MaleAnchor;
	public GameObject m_FemaleAnchor;
	
	public GameObject m_Male;
	public GameObject m_Female;

	/// <summary>
	/// -1 means nothing chosen yet; 0 picks m_Female and 1 picks m_Male. Update, ToMenu and
	/// Decision all branch on this value, and Decision starts no signup while it is -1.
	/// </summary>
	public int m_SelectUnit = -1;
	bool m_EasyDebug;
	/// <summary>
	/// Set by ToMenu after login succeeds. While it is true, Update stops moving the models and
	/// only waits for the celebration clip to end.
	/// </summary>
	bool m_IsEnter;
	
	/// <summary>
	/// Builds the unit's default outfit from master data: head and inner upper and lower pieces
	/// from MstDefaultAvatar, each with count 1. Outer pieces are added only when their ids resolve
	/// in MstAvatar; with no default-avatar row the avatar stays empty. It then waits on the
	/// preview factory, which passes the resulting UnitController to onComplete, and the handlers
	/// below ignore a null one.
	/// </summary>
	private IEnumerator CreateUnit( int mst_unit_id, Action<UnitController> onComplete )
	{
		MstUnit.Param mstUnit = MstUnit.instance.Search(mst_unit_id);
		Avatar avatar = new Avatar();
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(mstUnit.weapon);
		MstDefaultAvatar.Param mstDefaultAvatar = MstDefaultAvatar.instance.Search(mstUnit.id);
		if(mstDefaultAvatar != null){
			avatar.Add(mstDefaultAvatar.head, 1, AvatarType.Head);
			avatar.Add(mstDefaultAvatar.innerUpper, 1, AvatarType.Upper);
			avatar.Add(mstDefaultAvatar.innerDowner, 1, AvatarType.Downer);
			
			// Outer pieces take their slot from the MstAvatar row's own avatarType, not a fixed
			// slot.
			MstAvatar.Param mstAvatar = MstAvatar.instance.Search(mstDefaultAvatar.upper);
			if(mstAvatar != null){
				avatar.Add(mstAvatar.id, 1, mstAvatar.avatarType);
			}
			mstAvatar = MstAvatar.instance.Search(mstDefaultAvatar.downer);
			if(mstAvatar != null){
				avatar.Add(mstAvatar.id, 1, mstAvatar.avatarType);
			}
		}
		
		yield return UnitFactory.instance.CreateUnitForPreview(
			mst_unit_id,
			Vector3.zero, Quaternion.identity,  false, mstWeapon, avatar,
			onComplete
		);
	}

	/// <summary>
	/// Completion callback for unit 10. The anchor is looked up by name here, after Loading has
	/// instantiated the background. The model copies the anchor's local position, scale and
	/// rotation.
	/// </summary>
	private void OnLoadModel0( UnitController uc )
	{
		if( uc != null )
		{
			m_FemaleAnchor = GameObject.Find("UnitAnchor0");
			m_Female = uc.gameObject;
			m_Female.transform.localPosition = m_FemaleAnchor.transform.localPosition;
			m_Female.transform.localScale = m_FemaleAnchor.transform.localScale;
			m_Female.transform.localRotation = m_FemaleAnchor.transform.localRotation;
		}
	}

	/// <summary>
	/// Same as OnLoadModel0 for unit 9, using "UnitAnchor1" and m_Male.
	/// </summary>
	private void OnLoadModel1( UnitController uc )
	{
		if( uc != null )
		{
			m_MaleAnchor = GameObject.Find("UnitAnchor1");
			m_Male = uc.gameObject;
			m_Male.transform.localPosition = m_MaleAnchor.transform.localPosition;
			m_Male.transform.localScale = m_MaleAnchor.transform.localScale;
			m_Male.transform.localRotation = m_MaleAnchor.transform.localRotation;
		}
	}
	/// <summary>
	/// vSyncCount is set to 0 because Unity honours targetFrameRate only while vsync is off.
	/// Loading is started from the Initialize callback, so unit creation waits for the unit
	/// database.
	/// </summary>
	void Start()
	{
		m_ProgressBar.ProgressReset();
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = Player.DEFAULTFRAMERATE;
		
		// The decision button starts disabled; the click handlers enable it with the same off,
		// change, on sequence.
		m_DecisionButton.SetActive( false );
		m_DecisionButton.GetComponent<UIButton>().isEnabled = false;
		m_DecisionButton.SetActive( true );

		SceneFade.instance.StartMask();
		
		UnitDatabase.Initialize( () =>
			{
				StartCoroutine( Loading() );
			} );
		
		m_IsEnter = false;
		m_EasyDebug = false;
	}

	/// <summary>
	/// Runs in two modes. After login (m_IsEnter) it only watches the celebration clip. Otherwise
	/// it positions both models each frame from their anchors.
	/// </summary>
	void Update()
	{
		if( m_IsEnter )
		{
			// Defaults to the female controller; the switch changes it only for selection 1.
			UnitController uc = m_Female.GetComponent<UnitController>();
			switch( m_SelectUnit )
			{
			case 0: uc = m_Female.GetComponent<UnitController>(); break;
			case 1: uc = m_Male.GetComponent<UnitController>(); break;
			}
			
			// With no celebration clip, it returns without changing scene, so m_IsEnter stays true
			// and the check repeats every frame.
			if( uc.anim.GetComponent<Animation>()[Util.ClipName(uc.normalMotion.celebration)] == null )
			{
				return;
			}
			
			float len = uc.anim.GetComponent<Animation>()[Util.ClipName(uc.normalMotion.celebration)].length;
			float end = uc.anim.GetComponent<Animation>()[Util.ClipName(uc.normalMotion.celebration)].time;
			
			// While the clip's time is still below its length, the clip is playing, so it waits
			// another frame.
			if( len > end )
			{
				return;
			}
			// メニューに遷移する
			LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "HomeMenu");
			// Cleared so the menu load is requested once.
			m_IsEnter = false;
			return;
		}
		
		// Per frame the chosen model moves 0.2/8 = 0.025 along x and -1/8 = -0.125 along z until
		// clamped.
		float div = 8.0f;
		if( m_FemaleAnchor != null && m_Female != null )
		{
			Vector3 posF = m_FemaleAnchor.transform.localPosition;
			Vector3 posF2 = m_Female.transform.localPosition;
			if( m_SelectUnit == 0 )
			{
				// Target is the anchor plus 0.2 in x. From the unchosen spot (anchor plus (-0.2,
				// 0, 1)), x reaches the target after 0.4/0.025 = 16 frames and z after 1/0.125 = 8
				// frames. The clamps stop any overshoot.
				Vector3 pos_s = posF + new Vector3(0.2f, 0, 0);
				posF2 += new Vector3(0.2f / div, 0f, -1f / div);
				
				if(posF2.x > pos_s.x) { posF2.x = pos_s.x; }
				if(posF2.z < pos_s.z) { posF2.z = pos_s.z; }
				
				//ジャンプ処理
				UnitController unit = m_Female.GetComponent<UnitController>();
				// Once the jump clip's time passes its length, the model cross-fades to idle
				// instead of resting on the jump's last pose.
				if( unit.anim.GetComponent<Animation>()[Util.ClipName( unit.normalMotion.jump )] != null )
				{
					float len = unit.anim.GetComponent<Animation>()[Util.ClipName(unit.normalMotion.jump)].length;
					float end = unit.anim.GetComponent<Animation>()[Util.ClipName(unit.normalMotion.jump)].time;
					if(  len <  end )
					{
						unit.anim.CrossFade( Util.ClipName(unit.normalMotion.idle) );
					}
				}
			}else{
				// An unchosen model snaps back with no easing, so switching sides returns the
				// other model at once.
				posF2 = posF + new Vector3(-0.2f, 0, 1f);
			}
			m_Female.transform.localPosition = posF2;
		}
		
		if( m_MaleAnchor != null && m_Male != null  )
		{
			Vector3 posM = m_MaleAnchor.transform.localPosition;
			Vector3 posM2 = m_Male.transform.localPosition;
			if( m_SelectUnit == 1 )
			{
				// Mirrors the female branch: the target is the anchor minus 0.2 in x, approached
				// at -0.025 per frame.
				Vector3 pos_s = posM + new Vector3(-0.2f, 0, 0);
				posM2 += new Vector3(-0.2f / div, 0f, -1f / div);
				
				if(posM2.x < pos_s.x) { posM2.x = pos_s.x; }
				if(posM2.z < pos_s.z) { posM2.z = pos_s.z; }
				
				//ジャンプ処理
				UnitController unit = m_Male.GetComponent<UnitController>();
				if( unit.anim.GetComponent<Animation>()[Util.ClipName( unit.normalMotion.jump )] != null )
				{
					float len = unit.anim.GetComponent<Animation>()[Util.ClipName(unit.normalMotion.jump)].length;
					float end = unit.anim.GetComponent<Animation>()[Util.ClipName(unit.normalMotion.jump)].time;
					if(  len <  end )
					{
						unit.anim.CrossFade( Util.ClipName(unit.normalMotion.idle) );
					}
				}
			}else{
				// The unchosen male snaps to the anchor plus (0.2, 0, 1).
				posM2 = posM + new Vector3(0.2f, 0, 1f);
			}
			m_Male.transform.localPosition = posM2;
		}
	}
	
	/// <summary>
	/// Loads and instantiates the background, then turns off the scene object "Camera0". It builds
	/// the two units one after the other and fades in only after both are finished.
	/// </summary>
	private IEnumerator Loading()
	{
		//生成
		GameObject bgPrefb = null;
		yield return AssetBundleController.instance.LoadAsset(ResourceNames.OpeningBackground(), false, new AssetBundleController.OnLoadDelegate((o) => { bgPrefb = o as GameObject; return null; }), null);
		Instantiate(bgPrefb);
		GameObject.Find("Camera0").SetActive(false);
		
		yield return StartCoroutine(CreateUnit( 10, OnLoadModel0));
		yield return StartCoroutine(CreateUnit( 9, OnLoadModel1));

		SceneFade.instance.StartSceneWithFadeIn();
	}

	public void OnMaleClick()
	{
		// Ignored until both previews exist, because the handler touches both models.
		if(m_Male == null || m_Female == null){ return; }
		
		m_SelectUnit = 1;
		m_Label.text = m_MaleMessage;
		
		// Selection enables the decision button, enlarges this side's button to 1.15 and restores
		// the other to normal scale.
		m_DecisionButton.SetActive( false );
		m_DecisionButton.GetComponent<UIButton>().isEnabled = true;
		m_DecisionButton.SetActive( true );
		
		m_ButtonMale.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
		m_ButtonFemale.transform.localScale = Vector3.one;
		
		m_MaleEmp.SetActive( true );
		// Restarts the emphasis tween from its first frame on each click.
		m_MaleEmp.GetComponent<UITweener>().ResetToBeginning();
		m_FemaleEmp.SetActive( false );
		
		// The chosen side jumps, and Update later fades it to idle. The other side plays
		// idleRelax.
		UnitController unit = m_Male.GetComponent<UnitController>();

		//アニメーション　ジャンプ
		if( unit != null )
		{
			unit.anim.Play( Util.ClipName(unit.normalMotion.jump) );
		}
		
		unit = m_Female.GetComponent<UnitController>();
		
		//アニメーション　反対側アイドル
		if( unit != null )
		{
			unit.anim.Play( Util.ClipName(unit.normalMotion.idleRelax) );
		}
	}

	/// <summary>
	/// Mirror of OnMaleClick with the sides swapped; it sets selection 0.
	/// </summary>
	public void OnFemaleClick()
	{
		if(m_Male == null || m_Female == null){ return; }
		
		m_SelectUnit = 0;
		m_Label.text = m_FemaleMessage;
		
		m_DecisionButton.SetActive( false );
		m_DecisionButton.GetComponent<UIButton>().isEnabled = true;
		m_DecisionButton.SetActive( true );
		
		m_ButtonFemale.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
		m_ButtonMale.transform.localScale = Vector3.one;

		m_MaleEmp.SetActive( false );
		m_FemaleEmp.SetActive( true );
		m_FemaleEmp.GetComponent<UITweener>().ResetToBeginning();
		
		UnitController unit = m_Male.GetComponent<UnitController>();
		if( unit != null )
		{
			unit.anim.Play( Util.ClipName(unit.normalMotion.idleRelax) );
		}
		
		unit = m_Female.GetComponent<UnitController>();
		
		//アニメーション　ジャンプ
		if( unit != null  )
		{
			unit.anim.Play( Util.ClipName(unit.normalMotion.jump) );
		}
	}

	/// <summary>
	/// Success callback for both login paths. The static flag makes StageSelect's back button
	/// return to HomeMenu. The scene change itself is left to Update via m_IsEnter.
	/// </summary>
	private void ToMenu()
	{
		//home特別処理
		StageSelect.g_HomeMenu = true;
		
		WaitingAnimation.instance.SetConnecting(false);
		//キャラクターの喜びのモーション
		UnitController uc = m_Female.GetComponent<UnitController>();
		switch( m_SelectUnit )
		{
		case 0: uc = m_Female.GetComponent<UnitController>(); break;
		case 1: uc = m_Male.GetComponent<UnitController>(); break;
		}

		uc.anim.CrossFade( Util.ClipName(uc.normalMotion.celebration) );
		
		m_IsEnter = true;
	}

	/// <summary>
	/// Sets tutorial flags "SaveFlag0" through "SaveFlag19" to 1, then logs in. ToMenu runs on
	/// success and OnError on failure.
	/// </summary>
	private void Login()
	{
		for( int i = 0; i < 20; ++i)
		{
			TutorialController.SetTutorialFlag( "SaveFlag" + i, 1 );
		}
		
		LoginController.Login( ToMenu, OnError, m_ProgressBar );
	}

	/// <summary>
	/// Same flag setup as Login, but uses the debug login path and records m_EasyDebug.
	/// </summary>
	private void EasyDebugLogin()
	{
		for( int i = 0; i < 20; ++i)
		{
			TutorialController.SetTutorialFlag( "SaveFlag" + i, 1 );
		}
		
		LoginController.EasyDebugLogin( ToMenu, OnError, m_ProgressBar );
		
		m_EasyDebug = true;
	}

	/// <summary>
	/// Undoes Decision's input lock and hides the connecting indicator. m_SelectUnit is kept, so
	/// the same choice can be submitted again.
	/// </summary>
	private void OnError(string error)
	{
		Dialog.QueueMessage(error);
		WaitingAnimation.instance.SetConnecting(false);
		//クリック可能に
		m_DecisionButton.GetComponent<BoxCollider>().enabled = true;
		m_ButtonMale.GetComponent<BoxCollider>().enabled = true;
		m_ButtonFemale.GetComponent<BoxCollider>().enabled = true;
	}

	/// <summary>
	/// Colliders are turned off first so no second signup can start while one is running. Only one
	/// of the two selection branches can match.
	/// </summary>
	public void Decision()
	{
		//クリック不可能に
		m_DecisionButton.GetComponent<BoxCollider>().enabled = false;
		m_ButtonMale.GetComponent<BoxCollider>().enabled = false;
		m_ButtonFemale.GetComponent<BoxCollider>().enabled = false;
		
		if( m_SelectUnit == 0 )
		{
			WaitingAnimation.instance.SetConnecting(true);
			if( LoginController.debugStart )
			{
				// In debug start the gauge is set up with 10 and signup continues to
				// EasyDebugLogin; otherwise it uses 11 and continues to Login.
				m_ProgressBar.InitColony( 10 );
				LoginController.Signup( LoginController.startName, UnitGenderType.Femle, EasyDebugLogin, OnError, m_ProgressBar );
			}else{
				m_ProgressBar.InitColony( 11 );
				LoginController.Signup( LoginController.startName, UnitGenderType.Femle, Login, OnError, m_ProgressBar );
			}
		}
		
		if( m_SelectUnit == 1 )
		{
			WaitingAnimation.instance.SetConnecting(true);
			if( LoginController.debugStart )
			{
				m_ProgressBar.InitColony( 10 );
				LoginController.Signup( LoginController.startName, UnitGenderType.Male, EasyDebugLogin, OnError, m_ProgressBar );
			}else{
				m_ProgressBar.InitColony( 11 );
				LoginController.Signup( LoginController.startName, UnitGenderType.Male, Login, OnError, m_ProgressBar );
			}
		}
	}
}
