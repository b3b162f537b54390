/*
 * Runs a posed character that wanders on its own using rigidbody physics. Initialize builds the
 * body, equipment, shadow and camera bone, then sets the scale and patrol speed from the unit's
 * master data. On each physics step, FixedUpdate applies drag, ground friction and gravity to the
 * rigidbody velocity. When the current action's time has run out, it calls SetNewState to pick the
 * next action, then steers that action. CallAction and CallMe set request flags and zero the
 * action length, so the next step switches to a performance or to following a navigation path.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラ管理用クラス
/// </summary>
public class UnitControllerPose : UnitControllerBase
{
	// モデルの親
	[SerializeField]
	private GameObject modelRoot;
	// 影
	private Renderer shadowRenderer;
	// モデル
	private GameObject model;
	// 表情
	private AnimClipDataRef _Emotion;
	// 地面レイヤー
	[SerializeField]
	private LayerMask _GroundLayers;
	// 壁レイヤー
	[SerializeField]
	private LayerMask _WallLayers;
	// 自重による移動速度
	private Vector3 _VSpeed;
	// 行動種別
	public enum ACTION
	{
		/// <summary>
		/// CREATE_IDLE is value 0, so a fresh instance starts here with _ActionLength 0. The first
		/// FixedUpdate after the model exists therefore calls SetNewState at once.
		/// </summary>
		CREATE_IDLE,
		PATROL_IDLE,
		PATROL_MOVE,
		PATROL_ROTATE,
		PATROL_MOVE_ROTATE,
		POINT_TRACE,
		ACTION,
	}
	// 巡回時の回転方向
	private float _RotR;
	// 巡回用移動速度
	private float _DefPtrlWalk = 2.5f;
	// 巡回用回転速度
	private float _DefPtrlRotate = 120f;
	// 向き変更速度
	private float _RotateSpeed = 270.0f;
	// 接地判定
	private bool _isGrounded;
	// 行動
	private ACTION _Action;
	/// <summary>
	/// The action last started. SetNewState uses it to reroll a repeated non-idle patrol action and
	/// to force an idle right after POINT_TRACE.
	/// </summary>
	private ACTION _PrevAct;
	// 現在の行動の長さ
	private float _ActionLength;
	// 現在の行動の所要時間
	private float _ActionTime;
	// ナビゲートパス
	private Vector3[] _NavPath;
	// ナビゲートパスの注目位置
	private int _NavPathIndex;
	// 呼び寄せ要求
	private bool _TraceRequest;
	// 行動変更要求
	private bool _ActionRequest;

	/// <summary>
	/// 武器クラスのインスタンス化
	/// </summary>
	private WeaponController InstantiateWeapon(
		GameObject res,
		Transform t)
	{
		// The WeaponController must sit on the instance's root object, because the caller reads
		// .gameObject from the returned component.
		GameObject go = Util.Instantiate(res, t);
		WeaponController controller = go.GetComponent<WeaponController>();
		return controller;
	}

	/// <summary>
	/// モデルのインスタンス化
	/// </summary>
	private void InstantiateModel(
		GameObject _model,
		GameObject _rightWeapon,
		GameObject _leftWeapon,
		EquipMeshRoot _head,
		GameObject[] _clothes)
	{
		// モデルと各部位のセットアップ
		GameObject head = null;
		if (_head != null)
		{
			// The head item is created without a parent. It is kept only if a head_item bone is
			// found below, and is destroyed otherwise.
			head = GameObject.Instantiate(_head.m_SingleMesh);
		}
		// 服
		CharacterMeshRoot meshRoot = null;
		GameObject modelRendObj = Util.Instantiate(_model, modelRoot.transform);
		MeshLink linker = modelRendObj.GetComponentInChildren<MeshLink>();
		if (linker != null)
		{
			// With no head equipment, the hidden surfaces are set to null rather than left as they
			// were on the linker.
			linker.m_EquipMeshes = _clothes;
			// 顔
			if (_head == null)
			{
				linker.m_HiddenSurfaces = null;
			}
			else
			{
				linker.m_HiddenSurfaces = _head.m_HiddenSurfaces;
			}
			meshRoot = linker.BuildMesh();
		}
		if (head != null)
		{
			// 頭装備位置のボーンを見つける
			Transform t = Util.FindInChildren(transform, "head_item");
			if (t != null)
			{
				head.transform.parent = t;
				head.transform.localPosition = Vector3.zero;
				head.transform.localRotation = Quaternion.identity;
			}
			else
			{
				GameObject.Destroy(head);
			}
		}
		// 武器
		rightWeapon = null;
		leftWeapon = null;
		// Each hand tries the bone name ending in _M first, then the plain name. If neither bone
		// exists, that hand's weapon stays null and nothing is spawned.
		if (_rightWeapon != null)
		{
			// 武器位置指定のボーンを見つける
			Transform t = Util.FindInChildren(transform, "R_item_M");
			if (t == null)
			{
				// なければ別名
				t = Util.FindInChildren(transform, "R_item");
			}
			if (t != null)
			{
				rightWeapon = InstantiateWeapon(_rightWeapon, t).gameObject;
			}
		}
		if (_leftWeapon != null)
		{
			Transform t = Util.FindInChildren(transform, "L_item_M");
			if (t == null)
			{
				// なければ別名
				t = Util.FindInChildren(transform, "L_item");
			}
			if (t != null)
			{
				leftWeapon = InstantiateWeapon(_leftWeapon, t).gameObject;
			}
		}
		// カメラ位置指定のボーンを見つける
		Transform cameraBone = Util.FindInChildren(transform, "Camera");
		if (cameraBone != null)
		{
			cameraRoot = cameraBone.gameObject;
			cameraRoot.AddComponent<AnimationLatch>().enabled = false;
		}
		// 影
		Transform rootBone = Util.FindInChildren(transform, "root");
		if (rootBone == null)
		{
			rootBone = transform;
		}
		GameObject shadow = Util.Instantiate(UnitParam.instance.shadow, rootBone);
		// The shadow prefab must carry a Renderer, and Initialize later reads a UnitShadow from
		// it. The model is assigned last; until it is non-null, FixedUpdate keeps the body still.
		shadowRenderer = shadow.GetComponent<Renderer>();
		// ヒットコリジョン
		hitCollision = gameObject.GetComponent<Collider>();
		// モデル
		model = modelRendObj;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(
		GameObject _model,
		GameObject _rightWeapon,
		GameObject _leftWeapon,
		EquipMeshRoot _head,
		GameObject[] _clothes,
		UnitDatabase.Unit _unit,
		MstUnit.Param _mstUnit,
		bool _useSubWeapon,
		MstWeapon.Param _mstWeapon,
		Avatar _avatar)
	{
		// InstantiateModel must run first, because the shadowRenderer, weapon and model fields it
		// sets are read below and by FixedUpdate.
		InstantiateModel(
			_model,
			_rightWeapon,
			_leftWeapon,
			_head,
			_clothes);
		{
			// 編成でつかった味方キャラはプレイヤーの扱い
			base.BaseInitialize(
				null,
				_unit,
				_mstUnit,
				_useSubWeapon,
				_mstWeapon,
				_avatar,
				UnitControllerBase.Side.Player);
		}
		// 少し広めにする
		attackRange *= UnitParam.instance.attackRangeGuardBand;
		// UIレイヤーにする
		NGUITools.SetLayer(gameObject, LayerSettings.UNIT_WALK);
		// 影の親を設定
		UnitShadow shadow = shadowRenderer.GetComponent<UnitShadow>();
		// The shadow follows this transform, offset by the negated master offset.
		shadow.target = cachedTransform;
		// 影の位置は少し調整
		shadow.offset = -_mstUnit.offset;
		// 武器にマスタを設定
		if (rightWeapon != null)
		{
			// Both hands receive the same weapon master data.
			rightWeapon.GetComponent<WeaponController>().mstWeapon = _mstWeapon;
		}
		if (leftWeapon != null)
		{
			leftWeapon.GetComponent<WeaponController>().mstWeapon = _mstWeapon;
		}
		// アイドルにする
		anim.Play(Util.ClipName(normalMotion.idle));
		{
			// Example: size 250 gives actualSize 2.5 and clampSize 1.9; moveSpeed 3 then gives
			// 3*1.9/2.5 = 2.28 patrol speed. Size 50 gives clampSize 0.75, which doubles into a
			// factor of 1.5, and the result is always capped at 2.5. The size is expected to be
			// positive.
			float actualSize = _mstUnit.size / 100f;
			float clampSize = Mathf.Max(0.75f, Mathf.Min(actualSize, 1.9f));
			// サイズによって速度補正→速いのははしれるもの＝狼くらいしか合わなくなたので緩和
			_DefPtrlWalk = Mathf.Min(_mstUnit.moveSpeed * clampSize / actualSize, 2.5f);
			// サイズをかえる
			cachedTransform.localScale = new Vector3(clampSize, clampSize, clampSize);
		}
	}

	public void AttachEmotion(
		AnimClipDataRef emotion)
	{
		// The clip is accepted only when its bone type name compares equal to the normal motion's.
		// Otherwise the call does nothing and any earlier emotion stays.
		if (emotion != null
		&& (string.Compare(emotion.Data.BoneTypeName, normalMotion.BoneTypeName) == 0))
		{
			_Emotion = emotion;
			AddClip(_Emotion.Data.clip, null);
		}
	}

	// 解放
	void OnDestroy()
	{
		_Emotion = null;
	}

	// 新しい状態にして戻す
	ACTION SetAction(ACTION a)
	{
		// Returns its argument so callers can record the new action as both _Action and _PrevAct
		// in one statement.
		_Action = a;
		return a;
	}
	// 開始
	void Start()
	{
		// スピードをいれておく
		_VSpeed = new Vector3(0, 0, 0);
	}
	// 行動決定
	void SetNewState()
	{
		// p is the body position raised 1 unit, used as the ray origin. d is the body's forward
		// direction.
		Vector3 p = GetComponent<Rigidbody>().transform.position + new Vector3(0.0f, 1.0f, 0.0f);
		Vector3 d = GetComponent<Rigidbody>().transform.forward;
		// 行動開始時間
		_ActionTime = 0;
		// Every enum value shares one branch. Priority is: action request, then trace request,
		// then forced idle after a trace, then a random patrol choice.
		switch (_Action)
		{
		case ACTION.ACTION:
		case ACTION.POINT_TRACE:
		case ACTION.CREATE_IDLE:
		case ACTION.PATROL_IDLE:
		case ACTION.PATROL_MOVE:
		case ACTION.PATROL_ROTATE:
		case ACTION.PATROL_MOVE_ROTATE:
			if (_ActionRequest)
			{
				// 行動変更要求
				_ActionRequest = false;
				_Action = ACTION.ACTION;
			}
			else if (_TraceRequest)
			{
				// 誘き寄せ変更要求
				_TraceRequest = false;
				_Action = ACTION.POINT_TRACE;
			}
			else if (_PrevAct == ACTION.POINT_TRACE)
			{
				// 誘き寄せの直後は停滞
				_Action = ACTION.PATROL_IDLE;
			}
			else
			{
				// 通常行動（変化無し以外を意地で選択）
				do
				{
					// Range(0, 9) yields 0 to 8, so idle has 4/9, rotate 3/9, move 1/9 and
					// move-rotate 1/9. The loop rerolls when a non-idle pick equals _PrevAct, so
					// only idle may repeat.
					int rand = Random.Range(0, 9);
					switch (rand)
					{
					case 0:
					case 1:
					case 2:
					case 3: _Action = ACTION.PATROL_IDLE; break;	// 停滞
					case 4:
					case 5:
					case 6: _Action = ACTION.PATROL_ROTATE; break;	// 回転
					case 7: _Action = ACTION.PATROL_MOVE; break;	// 前進
					default: _Action = ACTION.PATROL_MOVE_ROTATE; break;	// 前進回転
					}
				} while (_Action != ACTION.PATROL_IDLE
					&& _PrevAct == _Action);
			}
			// Random.Range(0, 4) yields 0 to 3, so an idle lasts 1 to 4 whole seconds.
			if (_Action == ACTION.PATROL_IDLE)
			{
				// 停滞
				_PrevAct = SetAction(_Action);
				// １秒から４秒
				_ActionLength = Random.Range(0, 4) + 1;	// 1以上5未満の整数

				anim.CrossFade(Util.ClipName(normalMotion.idle));
			}
			else if (_Action == ACTION.PATROL_ROTATE
			|| _Action == ACTION.PATROL_MOVE_ROTATE)
			{
				// 回転ありの前提
				d.y = 0;
				d.Normalize();

				float newDir = 0;
				float newDir_deg = 0;
				float newdirlen = 0;
				for (int i = 0; i < 10; ++i)
				{
					// 180 ～ -180度
					newDir_deg = (Random.Range(0, 360) - 180);
					RaycastHit hit;
					// 少し先に壁があるかどうかを判定する
					Physics.Raycast(p, Quaternion.Euler(0, newDir_deg, 0) * (d), out hit, 3.0f, _WallLayers);
					newDir = newDir_deg;
					newdirlen = 5.0f;//タダの気休め
				}
				// newDir lies in -180 to 179 degrees, and its sign picks the turn direction. The
				// length is the time to turn that far at _DefPtrlRotate. Example: 90 degrees at
				// 120 per second gives 0.75 s, with a floor of 0.1 s.
				if (0 <= newDir)
				{
					// 加算
					_RotR = _DefPtrlRotate;
				}
				else
				{
					// 減算
					_RotR = -_DefPtrlRotate;
				}

				// 行動開始
				_PrevAct = SetAction(_Action);
				// 回転
				_ActionLength = Mathf.Max(0.1f, Mathf.Abs(newDir) / _DefPtrlRotate);
				// 走りモーションにためておく
				anim.CrossFade(Util.ClipName(normalMotion.run));
			}
			else if (_Action == ACTION.POINT_TRACE)
			{
				// 誘い込み
				// 行動開始
				_PrevAct = SetAction(_Action);
				// 所要時間は経路の長さから算出
				float pathLength = 0;
				// Relies on CallMe having stored a non-null path. Example: segments of 3 and 4 at
				// 2.5 speed give 1 + 7/2.5 = 3.8 s.
				for (int i = 0; i < _NavPath.Length - 1; ++i)
				{
					pathLength += (_NavPath[i + 1] - _NavPath[i]).magnitude;
				}
				_ActionLength = 1 + (pathLength / _DefPtrlWalk);
				// 走りモーションにためておく
				anim.CrossFade(Util.ClipName(normalMotion.run));
			}
			else if (_Action == ACTION.ACTION)
			{
				_PrevAct = SetAction(_Action);
				List<AnimationClip> actions = new List<AnimationClip>();
				// Only clips that exist join the pool, plus an attached emotion clip. An empty
				// pool gives length 0, so the next step chooses again.
				if (normalMotion.rolling != null) { actions.Add(normalMotion.rolling); }
				if (normalMotion.jump != null) { actions.Add(normalMotion.jump); }
				if (normalMotion.celebration != null) { actions.Add(normalMotion.celebration); }
				if (_Emotion != null) { actions.Add(_Emotion.Data.clip); }
				if (0 < actions.Count)
				{
					AnimationClip clip = actions[Random.Range(0, actions.Count)];
					_ActionLength = clip.length;
					anim.CrossFade(Util.ClipName(clip));
				}
				else
				{
					_ActionLength = 0;
				}
			}
			else
			{
				// 前進
				float vecMulti = 4.0f;
				float dist = 0;
				{
					dist = _DefPtrlWalk * vecMulti;
					RaycastHit hit;
					// 少し先に壁があるかどうかを判定する
					Physics.Raycast(
						p,
						(d),
						out hit,
						3.0f + _DefPtrlWalk * vecMulti,
						_WallLayers);
				}
				// 行動開始
				_PrevAct = SetAction(_Action);
				// dist/_DefPtrlWalk is always 4, and Random.Range(1, 8)+1 gives 2 to 8. A forward
				// walk therefore lasts 2 to 4 seconds.
				_ActionLength = Mathf.Max(0.1f,
					Mathf.Min(
						dist / _DefPtrlWalk,
						Random.Range(1, 8) + 1
					)
				);
				// 走りモーションにためておく
				anim.CrossFade(Util.ClipName(normalMotion.run));
			}
			break;
		}
	}
	// 移動
	void MoveSpeed(Vector3 dir, float speed)
	{
		// Adds the unit direction once per step, then caps horizontal speed at speed. The vertical
		// part is kept so falling is not limited.
		_VSpeed += dir * 2.0f * 0.5f;
		float tmpY = _VSpeed.y;
		_VSpeed.y = 0.0f;
		// 移動速度補正
		if (speed < _VSpeed.magnitude)
		{
			_VSpeed = (_VSpeed.normalized) * speed;
		}
		_VSpeed.y = tmpY;
	}
	//--------------- こっから補間 ---------------//
	// 毎フレーム呼び出し
	void FixedUpdate()
	{
		// 読み込めてなければ無視
		if (model == null)
		{
			// Until the model exists, velocities are zeroed so gravity and collisions do not move
			// the body.
			GetComponent<Rigidbody>().velocity = new Vector3(0.0f, 0.0f, 0.0f);
			GetComponent<Rigidbody>().angularVelocity = new Vector3(0.0f, 0.0f, 0.0f);
			return;
		}

		// deltaTimeをあつかうので…
		float dTime = Time.fixedDeltaTime;
		// 一つ前の速度を取得
		_VSpeed = GetComponent<Rigidbody>().velocity;
		// いまのルートを代入しておく
		Quaternion rot = GetComponent<Rigidbody>().rotation;
		// 気休めの風抵抗
		float wind = 0.12f * dTime;
		// Quadratic drag per axis, with the sign kept so it always opposes motion. Example: 2.5
		// speed at dt 0.02 loses 0.12*0.02*6.25 = 0.015 per step.
		_VSpeed -= new Vector3(
			wind * Mathf.Sign(_VSpeed.x) * _VSpeed.x * _VSpeed.x,
			wind * Mathf.Sign(_VSpeed.y) * _VSpeed.y * _VSpeed.y,
			wind * Mathf.Sign(_VSpeed.z) * _VSpeed.z * _VSpeed.z);
		// 接地してたら摩擦
		if (_isGrounded)
		{
			// 左右
			Vector3 localVel = Quaternion.Inverse(rot) * _VSpeed;
			// Friction is applied in local space: 80% of sideways and 90% of forward speed survive
			// each grounded step, and vertical speed is untouched.
			_VSpeed = rot * new Vector3(
				localVel.x * 0.8f,
				localVel.y * 1.0f,
				localVel.z * 0.9f);
		}
		// 時間を加算
		_ActionTime += dTime;
		// 行動終了ならリセット
		if (_ActionLength <= _ActionTime)
		{
			// SetNewState resets _ActionTime to 0, so the steering below already uses the new
			// action.
			SetNewState();
		}
		// Each branch only turns the body or adds speed. Gravity and the velocity write happen
		// after the switch for every action.
		switch (_Action)
		{
		case ACTION.PATROL_MOVE:
			// 常に前進する
			MoveSpeed(rot * (new Vector3(0.0f, 0.0f, 1.0f)), _DefPtrlWalk);
			break;
		case ACTION.PATROL_ROTATE:
			{
				// 回転の制御 {Sin波形状に回転}
				float t = _ActionTime / _ActionLength;
				// Sin(t*pi) over t in 0 to 1 averages 2/pi, about 0.63662. Dividing by it makes
				// the total turn equal _RotR times the length, which is newDir degrees.
				float p = Mathf.Sin(t * Mathf.PI) / 0.63662f;
				rot *= Quaternion.Euler(0, _RotR * dTime * p, 0);
				GetComponent<Rigidbody>().MoveRotation(rot);
			}
			break;
		case ACTION.PATROL_MOVE_ROTATE:
			{
				// 回転の制御 {Sin波形状に回転}
				float t = _ActionTime / _ActionLength;
				float p = Mathf.Sin(t * Mathf.PI) / 0.63662f;
				rot *= Quaternion.Euler(0, _RotR * dTime * p, 0);
				GetComponent<Rigidbody>().MoveRotation(rot);
				// 常に前進
				MoveSpeed(rot * (new Vector3(0.0f, 0.0f, 1.0f)), _DefPtrlWalk);
			}
			break;
		case ACTION.POINT_TRACE:
			{
				// 現在位置
				Vector3 p = GetComponent<Rigidbody>().position;
				Vector3 target;
				// Without a path, the target is the current position. The distance is then 0, so
				// the action ends on this step.
				if (_NavPath == null)
				{
					target = p;
				}
				else
				{
					// 現在の目的地
					target = _NavPath[_NavPathIndex];
					target = new Vector3(target.x, p.y, target.z);
					// 到着判定
					while ((target - p).magnitude < 1.0f
					&& _NavPathIndex < _NavPath.Length - 1)
					{
						// Skips waypoints within 1 unit horizontally, but never moves past the
						// last index.
						++_NavPathIndex;
						target = _NavPath[_NavPathIndex];
						target = new Vector3(target.x, p.y, target.z);
					}
				}

				// 一定方向へ移動
				Vector3 to = target;
				Vector3 vec = to - p;
				float distance = vec.magnitude;
				{
					// Within 0.2 units of the target, zeroing the length makes the next step
					// choose a new action.
					if (0.2f < distance)
					{
						Vector3 s_to = vec.normalized;
						Vector3 from = rot * new Vector3(0.0f, 0.0f, 1.0f);

						// 目的地の回転 
						float difDegY = SystemFunc.SumRotateDirectionDegY(from, s_to);
						// The turn rate is ten times the remaining angle per second, clamped to
						// 270, and a step never overshoots. Example: 30 degrees left gives 300,
						// clamped to 270, which is 5.4 degrees at dt 0.02.
						float aimd = difDegY * 10.0f;

						// 回転速度の上限で制限
						if (_RotateSpeed < aimd) { aimd = _RotateSpeed; }
						else if (aimd < -_RotateSpeed) { aimd = -_RotateSpeed; }

						float yrot = aimd * dTime;

						// 回転の角度制限
						if (0 <= difDegY)
						{
							// 正の方向
							if (difDegY < yrot) { yrot = difDegY; }
						}
						else
						{
							// 負の方向
							if (yrot < difDegY) { yrot = difDegY; }
						}

						// 回転を適用
						rot *= Quaternion.AngleAxis(yrot, new Vector3(0, 1, 0));
						GetComponent<Rigidbody>().MoveRotation(rot);
						// 現在向いてる方向に前進
						MoveSpeed(rot * (new Vector3(0.0f, 0.0f, 1.0f)), _DefPtrlWalk);
					}
					else
					{
						_ActionLength = 0;
					}
				}
			}
			break;
		case ACTION.ACTION:
			{
				// Turns toward world -Z with the same rate limits as tracing, without moving.
				Vector3 from = new Vector3(0.0f, 0.0f, -1.0f);
				// 回転を適用
				Vector3 up = new Vector3(0, 1, 0);
				Vector3 nowToForward = rot * new Vector3(0.0f, 0.0f, 1.0f);
				float ad = SystemFunc.SumRotateDirectionDegY(nowToForward, from);
				float adr = ad * 10.0f;
				// 回転速度の上限で制限
				if (_RotateSpeed < adr) { adr = _RotateSpeed; }
				else if (adr < -_RotateSpeed) { adr = -_RotateSpeed; }
				float d = adr * dTime;
				// 回転の角度制限
				if (0 <= ad)
				{
					// 正の方向
					if (ad < d) { d = ad; }
				}
				else
				{
					// 負の方向
					if (d < ad) { d = ad; }
				}
				rot *= Quaternion.AngleAxis(d, up);
				GetComponent<Rigidbody>().MoveRotation(rot);
			}
			break;
		}
		//第一項で地面に下向きに重力*時間で加速度を加算し続けていく。
		_VSpeed.y += -9.8f * dTime;
		//加速度反映後 速さを 速度にリプレース
		GetComponent<Rigidbody>().velocity = _VSpeed;
		// 回転リセット
		GetComponent<Rigidbody>().angularVelocity = new Vector3(0.0f, 0.0f, 0.0f);
	}

	// 地面と触れたときに呼ばれる
	void OnCollisionEnter(Collision collision)
	{
		// Tests the object's layer bit against the mask. Example: layer 8 gives 1<<8 = 256, which
		// must be set in _GroundLayers.
		if (((1 << collision.gameObject.layer)
			&_GroundLayers.value) != 0)//マスクで判定するにはビット演算でフラグ管理しないといけないので、ややこしいですよ
		{
			_isGrounded = true;
		}
	}
	// 地面から離れたときに呼ばれる
	void OnCollisionExit(Collision collision)
	{
		if (((1 << collision.gameObject.layer)
			&_GroundLayers.value) != 0)//マスクで判定するにはビット演算でフラグ管理しないといけないので、ややこしいですよ
		{
			// Leaving any ground-layer collider clears the flag.
			_isGrounded = false;
		}
	}

	/// <summary>
	/// 要求。パフォーマンスをしてもらう
	/// </summary>
	public void CallAction()
	{
		// Zeroing the length makes the next FixedUpdate call SetNewState, which checks this flag
		// before any other.
		_ActionRequest = true;
		_ActionLength = 0;
	}
	/// <summary>
	/// Stores a path from the current position to pos and restarts at its first point. If
	/// CallAction was also called, the action request wins.
	/// </summary>
	public void CallMe(RADNavMeshQuery query, Vector3 pos)
	{
		// 現在位置からのルートを割り出しておく
		Vector3[] arr = query.GetPath(cachedTransform.position, pos);
		// 直後の処理で呼び寄せのフラグを建てておく
		_TraceRequest = true;
		// ナビをセットしておく
		_NavPath = arr;
		_NavPathIndex = 0;
		_ActionLength = 0;
	}
}
