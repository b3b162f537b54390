/*
 * Runs a friends menu page that shows up to five posed 3D characters, built from the friends'
 * leader units, and lets screen taps interact with them. EndPageIn subscribes to taps, replaces
 * the root object and starts UnitPoseSetup with the new root's instance ID. After a one-second
 * real-time wait, UnitPoseSetup shuffles the leaders and queues spawn descriptors in m_PartyUnits.
 * CastUnit then creates them one at a time, each creation callback starting the next. The root's
 * instance ID acts as a generation token, so units that finish loading after the page left or
 * reopened are destroyed instead of attached.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FriendMenuView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;
	[SerializeField]
	private GameObject _ButtonAccept;
	[SerializeField]
	private UIGrid _Grid;
	[SerializeField]
	private RADNavMeshQuery _RADNavMeshQuery;
	[SerializeField]
	private UIToggle _Toggle;
	[SerializeField]
	private MenuBackgroundController _Background;
	[SerializeField]
	private GameObject _SNSButton;

	private GameObject	m_UnitRoot = null;
	/// <summary>
	/// Spawn slots indexed by shuffled order. Slot 0 is the centre and later slots alternate to
	/// either side in steps of 1.75. With five entries, at most five units are placed.
	/// </summary>
	private Vector3[]	m_UnitPos =
	{
		new Vector3(-1010.5f, 0.0f, 7.0f),
		new Vector3(-1008.75f, 0.0f, 7.0f),
		new Vector3(-1012.25f, 0.0f, 7.0f),
		new Vector3(-1007.0f, 0.0f, 7.0f),
		new Vector3(-1014.0f, 0.0f, 7.0f),
	};

	/// <summary>
	/// Units currently attached under m_UnitRoot, searched by OnScreenTap. Clearing the list does
	/// not destroy them; destroying the root does.
	/// </summary>
	private List<UnitControllerPose> m_Units = new List<UnitControllerPose>();
	

	/// <summary>
	/// Spawn descriptor queued by UnitPoseSetup and consumed front-first by CastUnit.
	/// </summary>
	class UnitPost
	{
		public int				mstUnitId;
		public Vector3			position;
		public Quaternion		rotation;
		public MstWeapon.Param	weapon;
		public Avatar			avatar;
	}
	private List<UnitPost> m_PartyUnits = new List<UnitPost>();

	/// <summary>
	/// Returns each friend's leader_unit in Player.friends order. A null or empty array yields an
	/// empty list, never null.
	/// </summary>
	static List<FriendUnit> GetFriendUnits()
	{
		List<FriendUnit> units = new List<FriendUnit>();

		if ( null != Player.friends && 0 < Player.friends.Length )
		{
			foreach ( var item in Player.friends )
			{
				units.Add( item.leader_unit );
			}
		}
		return units;
	}

	/// <summary>
	/// Pops the first queued descriptor and requests its creation. The creation callback attaches
	/// the unit and calls CastUnit again, so units load strictly one after another. When the queue
	/// is empty or the token no longer matches, the chain ends with Resources.UnloadUnusedAssets,
	/// including after a normal finish.
	/// </summary>
	private void CastUnit(int unitRootInstanceID)
	{
		if ( 0 == m_PartyUnits.Count || null == m_UnitRoot || m_UnitRoot.GetInstanceID() != unitRootInstanceID )
		{
			Resources.UnloadUnusedAssets();
			return;
		}

		UnitPost up = m_PartyUnits[0];
		m_PartyUnits.RemoveAt(0);

		// Only Default-usage emotions are candidates. Without a master table the list is empty and
		// the unit is created without an emotion clip.
		List<MstEmotion.Param> emotion_params =
			null != MstEmotion.instance ? MstEmotion.instance.list.FindAll(it => EmotionUsageType.Default == it.emotionUsageType) : new List<MstEmotion.Param>();

		if ( 0 < emotion_params.Count )
		{
			// The int overload of Random.Range excludes the max, so the index is always valid.
			MstEmotion.Param emotion = emotion_params[UnityEngine.Random.Range(0, emotion_params.Count)];

			// モーションの取得
			AnimClipManager.GetInstance().LoadAnimClip(emotion.motionId, delegate(AnimClipDataRef clipdata)
			{
				UnitFactory.instance.CreateUnitPose(up.mstUnitId, up.position, up.rotation, up.weapon, up.avatar,
				delegate(UnitControllerPose uc)
				{
					// Re-checks the token because creation is asynchronous. The page may have
					// closed, leaving the root null, or reopened with a new root ID.
					if ( null != m_UnitRoot && m_UnitRoot.GetInstanceID() == unitRootInstanceID )
					{
						uc.transform.parent = m_UnitRoot.transform;
						uc.AttachEmotion(clipdata);
						m_Units.Add(uc);

						// 次のPose
						CastUnit(unitRootInstanceID);
					}
				else
					{
						// A stale unit is destroyed and the recursion stops, so the remaining
						// queue is not cast.
						UnityEngine.GameObject.Destroy(uc.gameObject);
					}
				});
			});
		}
		else
		{
			UnitFactory.instance.CreateUnitPose(up.mstUnitId, up.position, up.rotation, up.weapon, up.avatar,
			delegate(UnitControllerPose uc)
			{
				if ( null != m_UnitRoot && m_UnitRoot.GetInstanceID() == unitRootInstanceID )
				{
					uc.transform.parent = m_UnitRoot.transform;
					m_Units.Add(uc);

					// 次のPose
					CastUnit(unitRootInstanceID);
				}
				else
				{
					UnityEngine.GameObject.Destroy(uc.gameObject);
				}
			});
		}
	}

	private IEnumerator UnitPoseSetup(int unitRootInstanceID)
	{
		// The page can change during the wait, so the token is checked again afterwards.
		yield return StartCoroutine( JsonRpc.WaitForSecondsRealtime(1.0f) );

		if ( null == m_UnitRoot || m_UnitRoot.GetInstanceID() != unitRootInstanceID )
		{
			yield break;
		}

		// Favoriteを取得
		List<FriendUnit> partyUnits = GetFriendUnits();

		// Collectionの中を選んできてUnitPoseに追加
		System.Random rng = new System.Random();
		// Fisher–Yates shuffle. For 3 items, n=2 swaps slot 2 with a random k in 0..2, then n=1
		// swaps slot 1 with k in 0..1.
		int n = partyUnits.Count;
		while ( 1 < n )
		{
			n--;
			int k = rng.Next(n + 1);
			FriendUnit tmp = partyUnits[k];
			partyUnits[k] = partyUnits[n];
			partyUnits[n] = tmp;
		}

		// 正面
		Quaternion front = Quaternion.Euler(0.0f, 180.0f, 0.0f);

		m_PartyUnits.Clear();
		// Shuffled entry i takes position m_UnitPos[i], so the first drawn friend stands in the
		// centre.
		for (int i = 0; i < Mathf.Min(partyUnits.Count, 5); ++i)
		{
			FriendUnit			unit = partyUnits[i];
			List<int>			cloths = new List<int>();

			// Null clothing entries are skipped.
			foreach ( var item in unit.cloths )
			{
				if ( null != item )
				{
					cloths.Add( item.mst_id );
				}
			}
			int[] cloths_mst_id = cloths.ToArray();

			Avatar avatar = new Avatar();
			MstDefaultAvatar.Param mstDefaultAvatar =
				MstDefaultAvatar.instance.Search(unit.mst_id);
			// Default inner upper and lower parts go in first when found; each clothing item is
			// added after them.
			if ( null != mstDefaultAvatar )
			{
				avatar.Add(mstDefaultAvatar.innerUpper, 1, AvatarType.Upper);
				avatar.Add(mstDefaultAvatar.innerDowner, 1, AvatarType.Downer);
			}
			for (int j = 0; j < cloths_mst_id.Length; ++j)
			{
				MstAvatar.Param param = MstAvatar.instance.Search(cloths_mst_id[j]);
				avatar.Add(param, 1);
			}

			m_PartyUnits.Add( new UnitPost()
			{
				mstUnitId = partyUnits[i].mst_id,
				position = m_UnitPos[i],
				rotation = front,
				weapon = null,
				avatar = avatar,
			} );
		}
		// Starts the spawn chain. With no friends, CastUnit finds the queue empty and only unloads
		// assets.
		CastUnit(unitRootInstanceID);
	}

	//------------------------------------------------------------------------------
	private void OnScreenTap(Vector2 fingerPos)
	{
		Camera modelCamera = _Background.GetModelCamera();
		if ( null == modelCamera )
		{
			return;
		}


		Ray ray = modelCamera.ScreenPointToRay(new Vector3(fingerPos.x, fingerPos.y, 0.0f));
		RaycastHit hitInfo = new RaycastHit();
		// A hit on layer 23 triggers the owning unit's action; any other hit sends the nearest
		// unit toward the hit point.
		if ( Physics.Raycast( ray, out hitInfo, 1000.0f, 0x804100 ) )
		{
			// Unit
			if (hitInfo.collider.gameObject.layer == 23)				// 23_UnitAction
			{
				UnitControllerPose uc = hitInfo.collider.gameObject.GetComponentInParent<UnitControllerPose>();
				if ( null != uc )
				{
					uc.CallAction();
				}
			}
			// その他
			else
			{
				// 一番近いUnitControllerを探す
				float sqrMag_Min = -1.0f;
				// A sqrMag_Min of -1 means nothing has been chosen yet, since real squared
				// distances are never negative. Squared distances keep the same order without
				// square roots: distances 2 and 3 compare as 4 and 9.
				UnitControllerPose uc_Min = null;
				foreach ( var item in m_Units )
				{
					float sqrMag = (item.transform.position - hitInfo.point).sqrMagnitude;
					if ( 0.0f > sqrMag_Min || sqrMag < sqrMag_Min )
					{
						sqrMag_Min = sqrMag;
						uc_Min = item;
					}
				}
				if ( null != uc_Min )
				{
					// 近くをクリックしたら、触りに来る
					uc_Min.CallMe(_RADNavMeshQuery, hitInfo.point);
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// The accept button is shown only while a friend acceptance is pending.
		_ButtonAccept.SetActive(PlayerManager.IsFriendAcceptPending());
	}

	//------------------------------------------------------------------------------
	public override void EndPageIn(WinMoniker thisMoniker)
	{
		// Unsubscribed again in EndPageOut and OnDestroy.
		FingerGestures.OnTap += OnScreenTap;

		m_Units.Clear();
		if ( null != m_UnitRoot )
		{
			// Destroying the old root also removes its child units and retires its instance ID, so
			// callbacks still in flight discard their units.
			Destroy(m_UnitRoot);
		}
		m_UnitRoot = new GameObject("FavoriteRoot");
		StartCoroutine( UnitPoseSetup( m_UnitRoot.GetInstanceID() ) );
	}

	//------------------------------------------------------------------------------
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
	}

	//------------------------------------------------------------------------------
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		FingerGestures.OnTap -= OnScreenTap;

		m_Units.Clear();
		if ( null != m_UnitRoot )
		{
			Destroy( m_UnitRoot );
			// Nulling the root makes every pending callback fail its token check.
			m_UnitRoot = null;
		}
		// キャスト中にメニューを抜けた
		m_PartyUnits.Clear ();
	}

	//------------------------------------------------------------------------------
	void OnDestroy()
	{
		// Removes the handler even if the object is destroyed without EndPageOut.
		FingerGestures.OnTap -= OnScreenTap;
	}

	//------------------------------------------------------------------------------
	public void OnFriendSearchClick()
	{
		print("OnFriendSearchClick");
		_MyRoomTop.OnFriendsSearchClick();
	}

	//------------------------------------------------------------------------------
	public void OnFriendListViewClick()
	{
		print("OnFriendListViewClick");
		_MyRoomTop.OnFriendsListViewClick();
	}

	//------------------------------------------------------------------------------
	public void OnFriendAcceptClicked()
	{
		print("OnFriendAcceptClicked");
		_MyRoomTop.OnFriendRequestViewClick();
	}

	//------------------------------------------------------------------------------
	public void OnFriendDetailClick(FriendPickupListContent content)
	{
		print("OnFriendDetailClick : " + content.Index);
		// content.Index selects from PickupFriendIDs.
		MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(MenuGameData.GetInstance().PickupFriendIDs[content.Index]);
		_MyRoomTop.OnFriendsProfileClick();
	}

	//------------------------------------------------------------------------------
	public void OnFriendDeleteClick(FriendPickupListContent content)
	{
		// Here content.Index selects from FriendIDs, not PickupFriendIDs.
		MessageDialogSimple.Open("確認", "削除\nuser:" + MenuGameData.GetInstance().FriendIDs[content.Index].ToString(), 0.1f, null, string.Empty, string.Empty);
	}

	//------------------------------------------------------------------------------
	public void OnFriendConfirmClick(FriendPickupListContent content)
	{
		MessageDialogSimple.Open("確認", "承認\nuser:" + MenuGameData.GetInstance().FriendIDs[content.Index].ToString(), 0.1f, null, string.Empty, string.Empty);
	}

	//------------------------------------------------------------------------------
	public void OnTapScreen()
	{
		// With the toggle on the grid is visible; with it off the SNS button is visible instead.
		_Grid.gameObject.SetActive(_Toggle.value);
		_SNSButton.SetActive(!_Toggle.value);	// 通常時はTrue
	}

}
