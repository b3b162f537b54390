/*
 * Shows the player's party units as posed 3D models on the troops home page and lets taps on the
 * scene select a unit or walk the nearest one to the tapped ground. EndPageIn makes a fresh root
 * object and starts UnitPoseSetup, which fills the m_PartyUnits queue with spawn data for up to
 * five units. CastUnit then takes that queue one model at a time, and each spawn callback starts
 * the next. Every async step compares the root's instance ID with the one it started for. Work
 * left over from an earlier page visit therefore stops, or destroys its late model, once the root
 * is replaced or cleared in EndPageOut.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using UnityEngine;
using LitJson;
using Ionic.Zip;

public class TroopsMainView : SubPageContent
{
	//----自動生成領域開始----
	[SerializeField]
	private UIGrid _Grid;
	//----自動生成領域終了----
	
	[SerializeField]
	private RADNavMeshQuery _RADNavMeshQuery;
	
	[SerializeField]
	private UIToggle _Toggle;
	
	[SerializeField]
	private MenuBackgroundController _Background;
	
	public UIPanel m_Panel;
	public Transform m_TopLeft;
	public Transform m_BottomRight;
	
	[SerializeField]
	private GameObject _AutoWorkButton;
	
	[SerializeField]
	private GameObject _SNSButton;
	
	private GameObject m_UnitRoot;
	
	/// <summary>
	/// Spawn slots indexed by party order: the first unit stands at x = -1023, and later ones
	/// alternate to either side in steps of 2 (-1021, -1025, -1019, -1027).
	/// </summary>
	private Vector3[] m_UnitPos = new Vector3[5]
	{
		new Vector3(-1023f, 0f, 12f),
		new Vector3(-1021f, 0f, 12f),
		new Vector3(-1025f, 0f, 12f),
		new Vector3(-1019f, 0f, 12f),
		new Vector3(-1027f, 0f, 12f)
	};
	
	/// <summary>
	/// Models spawned under the current root; OnScreenTap searches this list for the unit nearest
	/// the tap.
	/// </summary>
	private List<UnitControllerPose> m_Units = new List<UnitControllerPose>();
	
	/// <summary>
	/// Spawn data for one unit, held in m_PartyUnits until CastUnit builds its model.
	/// </summary>
	private class UnitPost
	{
		public int mstUnitId;
		public Vector3 position;
		public Quaternion rotation;
		public MstWeapon.Param weapon;
		public Avatar avatar;
	}
	
	private List<UnitPost> m_PartyUnits = new List<UnitPost>();
	
	
	// ユニット一覧を取得（使役できるユニットのみ）
	private static List<Unit> GetPlayerUnits()
	{
		// A unit is kept only if its party_id is above 0, its type is Normal or Summon, and its
		// master data has moveSpeed of at least 0.5 and plain above 0. A null or empty
		// Player.units gives an empty list.
		List<Unit> partyUnits = new List<Unit>();
		
		if( Player.units != null && 0<Player.units.Length )
		{
			foreach(Unit unit in Player.units)
			{
				MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);
				if(0 < unit.party_id)
				{
					if(param.type == UnitType.Normal || param.type == UnitType.Summon)
					{
						if(0.5f <= param.moveSpeed && 0 < param.plain)
						{
							partyUnits.Add(unit);
						}
					}
				}
			}
		}
		return partyUnits;
	}
	
	// ユニットをキャストする
	private void CastUnit(int unitRootInstanceID)
	{
		// Ends the chain when the queue is empty or when this call belongs to a root that is gone
		// or replaced, then releases assets no longer referenced.
		if(0 == m_PartyUnits.Count || null == m_UnitRoot || m_UnitRoot.GetInstanceID() != unitRootInstanceID)
		{
			Resources.UnloadUnusedAssets();
			return;
		}
		
		// Takes the head of the queue, so units appear in shuffled slot order, one at a time; the
		// recursive call inside the spawn callback handles the next one.
		UnitPost up = m_PartyUnits[0];
		m_PartyUnits.RemoveAt(0);
		
		// Only emotions with Default usage are candidates; without emotion master data the list is
		// empty and the branch below spawns without an emotion.
		var emotions = ((null != MstEmotion.instance) ? MstEmotion.instance.list.FindAll( it => {  return it.emotionUsageType == EmotionUsageType.Default; } ) : new List<MstEmotion.Param>());
		if(0 < emotions.Count)
		{
			// Random.Range with int bounds excludes the upper bound, so any index from 0 to
			// Count-1 can be picked.
			MstEmotion.Param param = emotions[UnityEngine.Random.Range(0,emotions.Count)];
			AnimClipManager.GetInstance().LoadAnimClip(param.motionId, (AnimClipDataRef clipdata) => {
					UnitFactory.instance.CreateUnitPose(up.mstUnitId, up.position, up.rotation, up.weapon, up.avatar, (uc) => { 
							// Checked again because the model arrives asynchronously, and by then
							// the page may have left and the root been destroyed or recreated.
							if(null != m_UnitRoot && m_UnitRoot.GetInstanceID() == unitRootInstanceID)
							{
								uc.transform.parent = m_UnitRoot.transform;
								uc.AttachEmotion(clipdata);
								m_Units.Add(uc);
								CastUnit(unitRootInstanceID);
							}
							else
							{
								//ここにくる時点でゲームロジックの終了している可能性があるため、GameObjectだけDestroyする
								GameObject.Destroy(uc.gameObject);
							}
						});
			});
		}
		else
		{
			UnitFactory.instance.CreateUnitPose(up.mstUnitId, up.position, up.rotation, up.weapon, up.avatar, (uc) => { 
					if(null != m_UnitRoot && m_UnitRoot.GetInstanceID() == unitRootInstanceID)
					{
						uc.transform.parent = m_UnitRoot.transform;
						m_Units.Add(uc);
						CastUnit(unitRootInstanceID);
					}
					else
					{
						//ここにくる時点でゲームロジックの終了している可能性があるため、GameObjectだけDestroyする
						GameObject.Destroy(uc.gameObject);
					}
				});
		}
	}
	
	// ユニットのポーズをセットアップする
	private IEnumerator UnitPoseSetup(int unitRootInstanceID)
	{
		//クッキー取得が非同期なのでここで1秒待ちます
		yield return StartCoroutine(JsonRpc.WaitForSecondsRealtime(1f));
		
		//コード削減のためIndexを使わずInstanceIDで照合する
		if(null == m_UnitRoot || m_UnitRoot.GetInstanceID() != unitRootInstanceID)
		{
			// Stops if the page left or was re-entered during the wait, since a newer coroutine
			// owns the current root.
			yield break;
		}
		
		// パーティ１のユニットの順序をランダムに変更
		List<Unit> partyUnits = GetPlayerUnits();
		// Fisher–Yates shuffle from the end. With 3 units, n goes to 2 and slot 2 swaps with a
		// random slot 0–2, then n goes to 1 and slot 1 swaps with slot 0 or 1, so every order is
		// equally likely.
		System.Random rng = new System.Random();
		int n = partyUnits.Count;
		while(1 < n)
		{
			n--;
			int k = rng.Next(n+1);
			Unit tmp = partyUnits[k];
			partyUnits[k] = partyUnits[n];
			partyUnits[n] = tmp;
		}
		
		Quaternion front = Quaternion.Euler(0f,180f,0f);
		
		// ユニット生成
		m_PartyUnits.Clear();
		
		// At most five units are placed, one per entry of m_UnitPos.
		for(int j = 0; j < Mathf.Min(partyUnits.Count, 5); j++)
		{
			Unit pickup = partyUnits[j];
			List<int> cloths = new List<int>();
			// Cloth IDs that SearchCloth cannot find are skipped.
			foreach(long cloth_id in pickup.cloths)
			{
				Cloth cloth = Player.SearchCloth(cloth_id);
				if(null != cloth)
				{
					cloths.Add(cloth.mst_id);
				}
			}
			int[] cloths_mst_id = cloths.ToArray();
			
			//衣装
			Avatar avatar = new Avatar();
			MstDefaultAvatar.Param mstDefaultAvatar = MstDefaultAvatar.instance.Search(pickup.mst_id);
			// The default inner upper and lower wear goes on first, then the avatar entry of each
			// cloth found.
			if( null != mstDefaultAvatar )
			{
				avatar.Add(mstDefaultAvatar.innerUpper,1,AvatarType.Upper);
				avatar.Add(mstDefaultAvatar.innerDowner,1,AvatarType.Downer);					
			}
			for(int index = 0; index < cloths_mst_id.Length; index++)
			{
				MstAvatar.Param _avatar = MstAvatar.instance.Search(cloths_mst_id[index]);
				avatar.Add(_avatar, 1);
			}
			
			UnitPost up = new UnitPost();
			up.mstUnitId = partyUnits[j].mst_id;
			up.position = m_UnitPos[j];
			up.rotation = front;
			// Posed units are spawned without a weapon.
			up.weapon = null;
			up.avatar = avatar;
			
			m_PartyUnits.Add(up);
		}
		
		// Starts the spawn chain; CastUnit calls itself from each spawn callback until the queue
		// is empty.
		CastUnit(unitRootInstanceID);

	}

	/// <summary>
	/// Tap handler while the page is shown: casts a ray from the background's model camera up to
	/// 1000 units against the field and unit-walk layers.
	/// </summary>
	private void OnScreenTap(Vector2 fingerPos)
	{
		Camera camera = _Background.GetModelCamera();
		if(null == camera) 
		{
			return;
		}
		
		Ray ray = camera.ScreenPointToRay(new Vector3(fingerPos.x, fingerPos.y, 0f));
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000f,LayerSettings.FIELD_MASK | LayerSettings.UNIT_WALK_MASK))
		{
			// Hitting a unit's collider runs that unit's action; hitting the field moves a unit to
			// that point instead.
			if(hit.collider.gameObject.layer == LayerSettings.UNIT_WALK)
			{
				//キャラクター選択
				//チャプターメニューと同じものを使いたいので、判定をコードにしました。
				UnitControllerPose pose = hit.collider.gameObject.GetComponentInParent<UnitControllerPose>();
				if(null != pose){
					pose.CallAction();
				}
			}
			else
			{
				//近くのキャラクターを移動
				float distance = float.MaxValue;
				UnitControllerPose nearest = null;
				foreach(UnitControllerPose uc in m_Units)
				{
					// Squared distance is enough to find the minimum; with no spawned units,
					// nearest stays null and nothing moves.
					float d = (uc.transform.position - hit.point).sqrMagnitude;
					if(d < distance)
					{
						distance = d;
						nearest = uc;
					}
				}
				if(null != nearest)
				{
					// The nearest unit is sent to the hit point through the nav-mesh query.
					nearest.CallMe(_RADNavMeshQuery, hit.point);
				}
			}
		}
	}

	/// <summary>
	/// Offline, the auto-patrol button is shown with its mask off and the method returns early;
	/// online, its visibility and rank lock come from Player.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		if(Player.offline)
		{
			//オフラインだった場合、自動巡回は表示。
			_AutoWorkButton.SetActive(true);
			MaskChange(_AutoWorkButton, false, 0);
			return;
		}

		bool isOpenAutoWork = Player.IsOpen_AutoWork;

		if(null != _AutoWorkButton)
		{
			_AutoWorkButton.SetActive(isOpenAutoWork);
			MaskChange(_AutoWorkButton, Player.IsUseMask_AutoWork, Player.GetUseMask_AutoWork_LimitRank);
		}
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
		// Subscribed on every page-in and removed in EndPageOut and OnDestroy, so taps reach
		// OnScreenTap only while the page is shown.
		FingerGestures.OnTap += OnScreenTap;

		m_Units.Clear();

		// Replacing the root gives it a new instance ID. Any spawn chain still running for the old
		// root then stops and destroys its late models.
		if(null != m_UnitRoot)
		{
			GameObject.Destroy(m_UnitRoot);
		}

		m_UnitRoot = new GameObject("FavoriteRoot");

		// ユニット配置用
		StartCoroutine(UnitPoseSetup(m_UnitRoot.GetInstanceID()));
		
		Vector3 leftTop,rightBottom;
		
		// The corner markers are moved into the panel's local space so the clip region covers the
		// area between them.
		leftTop = m_Panel.transform.worldToLocalMatrix.MultiplyPoint(m_TopLeft.position);
		rightBottom = m_Panel.transform.worldToLocalMatrix.MultiplyPoint(m_BottomRight.position);
		
		// The centre y reduces to (leftTop.y + rightBottom.y)/2. For example, leftTop.y = 100 and
		// rightBottom.y = -300 give height 400 and centre 200 + 100 - 400 = -100. Width is the
		// horizontal span between the markers, and x stays 0.
		m_Panel.baseClipRegion = new Vector4(
			0f, 
			((leftTop.y-rightBottom.y)/2) + leftTop.y - (leftTop.y - rightBottom.y), 
			rightBottom.x - leftTop.x, 
			leftTop.y - rightBottom.y);
		
		m_Panel.clipOffset = new Vector2(0,0);


	}
	
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		//どのページから移動してきたか
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;

		// ユニット配置解除用
		StopCoroutine("UnitCast");
	}



	/// <summary>
	/// Undoes EndPageIn: unhooks taps, destroys the root together with its child models, and
	/// empties the spawn queue.
	/// </summary>
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		FingerGestures.OnTap -= OnScreenTap;
		
		m_Units.Clear();
		
		if(null != m_UnitRoot)
		{
			GameObject.Destroy(m_UnitRoot);
			// With the root nulled, pending spawn callbacks destroy their models instead of
			// attaching them.
			m_UnitRoot = null;
		}
		
		// An empty queue makes the next CastUnit call end the chain.
		m_PartyUnits.Clear();
	}
	
	void OnDestroy()
	{
		// Unhooks the static tap event so it keeps no reference to a destroyed view.
		FingerGestures.OnTap -= OnScreenTap;
	}

	/// <summary>
	/// Shows the grid when the toggle is on and the SNS button when it is off.
	/// </summary>
	public void OnTapScreen()
	{
		_Grid.gameObject.SetActive(_Toggle.value);
		_SNSButton.SetActive(!_Toggle.value);
	}

	/// <summary>
	/// Builds the same spawn list as UnitPoseSetup, then waits one frame after each shuffle step
	/// and each spawn request instead of waiting for each model, so several spawns can be pending
	/// at once.
	/// </summary>
	private IEnumerator UnitCast()
	{
		m_Units.Clear();
		
		if(null != m_UnitRoot)
		{
			GameObject.Destroy(m_UnitRoot);
		}
		
		m_UnitRoot = new GameObject("FavoriteRoot");
		


		// パーティ１のユニットの順序をランダムに変更
		List<Unit> partyUnits = GetPlayerUnits();
		System.Random rng = new System.Random();
		int n = partyUnits.Count;
		while(1 < n)
		{
			n--;
			int k = rng.Next(n+1);
			Unit tmp = partyUnits[k];
			partyUnits[k] = partyUnits[n];
			partyUnits[n] = tmp;
			yield return new WaitForEndOfFrame();
		}
		
		Quaternion front = Quaternion.Euler(0f,180f,0f);
		
		// ユニット生成
		m_PartyUnits.Clear();
		
		for(int j = 0; j < Mathf.Min(partyUnits.Count, 5); j++)
		{
			Unit pickup = partyUnits[j];
			List<int> cloths = new List<int>();
			foreach(long cloth_id in pickup.cloths)
			{
				Cloth cloth = Player.SearchCloth(cloth_id);
				if(null != cloth)
				{
					cloths.Add(cloth.mst_id);
				}
			}
			int[] cloths_mst_id = cloths.ToArray();
			
			//衣装
			Avatar avatar = new Avatar();
			MstDefaultAvatar.Param mstDefaultAvatar = MstDefaultAvatar.instance.Search(pickup.mst_id);
			if( null != mstDefaultAvatar )
			{
				avatar.Add(mstDefaultAvatar.innerUpper,1,AvatarType.Upper);
				avatar.Add(mstDefaultAvatar.innerDowner,1,AvatarType.Downer);					
			}
			for(int index = 0; index < cloths_mst_id.Length; index++)
			{
				MstAvatar.Param _avatar = MstAvatar.instance.Search(cloths_mst_id[index]);
				avatar.Add(_avatar, 1);
			}
			
			UnitPost up = new UnitPost();
			up.mstUnitId = partyUnits[j].mst_id;
			up.position = m_UnitPos[j];
			up.rotation = front;
			up.weapon = null;
			up.avatar = avatar;
			
			m_PartyUnits.Add(up);
			
			yield return new WaitForEndOfFrame();
		}
		
		// The ID is read after this method creates the root, so the callbacks attach only to this
		// root.
		int unitRootInstanceID = m_UnitRoot.GetInstanceID();
		
		foreach(UnitPost up in m_PartyUnits)
		{
			// Stops early if the root was cleared or replaced between frames.
			if(0 == m_PartyUnits.Count || null == m_UnitRoot || m_UnitRoot.GetInstanceID() != unitRootInstanceID)
			{
				Resources.UnloadUnusedAssets();
				yield break;
			}
			
			UnitFactory.instance.CreateUnitPose(up.mstUnitId, up.position, up.rotation, up.weapon, up.avatar, (uc) => { 
					// A null model from the factory is ignored.
					if(null != uc)
					{
						if(null != m_UnitRoot && m_UnitRoot.GetInstanceID() == unitRootInstanceID)
						{
							uc.transform.parent = m_UnitRoot.transform;
							m_Units.Add(uc);
						}
						else
						{
							//ここにくる時点でゲームロジックの終了している可能性があるため、GameObjectだけDestroyする
							GameObject.Destroy(uc.gameObject);
						}
					}
				});
			
			yield return new WaitForEndOfFrame();
		}

		m_PartyUnits.Clear();
		
		yield return null;
	}
	
	/// <summary>
	/// Shows or hides a banner's lock overlay, found by name through its ObjectList, and writes the
	/// unlock rank into its label; a banner without an ObjectList is left unchanged.
	/// </summary>
	private void MaskChange(GameObject gameObject, bool isUseMask, int limitRank)
	{
		ObjectList objectList = gameObject.GetComponent<ObjectList>();

		if(null == objectList)
		{
			return;
		}

		//バナー類は後からテキスト変更する事がた多いので、gameObject.FindChildからオブジェクトリストになっていると思われる。
		string maskName  = "maskroot";
		string labelName = "label";

		GameObject objMask	= objectList.GetGameObject(maskName);
		UILabel    lblMask	= objectList.GetGameObject(labelName).GetComponent<UILabel>();

		if(null == objMask || null == lblMask)
		{
			return;
		}

		objMask.SetActive(isUseMask);
		// For limitRank 10 the label reads "Rank 10 で解放".
		lblMask.text = "Rank "+limitRank+" で解放";
	}

}
