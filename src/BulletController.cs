/*
 * Moves a fired projectile itself rather than through Rigidbody forces. Fire must be called first:
 * it stores the weapon, aims the bullet (solving a launch angle when gravity is on) and sets the
 * starting velocity. FixedUpdate then steps position and velocity, and the first trigger contact
 * reports the hit to the weapon and destroys the bullet.
 */
using UnityEngine;

/// <summary>
/// 弾の制御.
/// </summary>
public class BulletController : MonoBehaviour
{
	/// <summary>
	/// 射撃した武器の制御.
	/// </summary>
	public WeaponController weapon { get; private set; }
	/// <summary>
	/// 弾のTransformコンポーネント.
	/// </summary>
	public Transform cachedTransform { get; private set; }
	/// <summary>
	/// 弾の跡を描画する用のエフェクト.
	/// </summary>
	public GameObject tailEffect;

	// Awake function.
	private void Awake()
	{
		this.cachedTransform = transform;
	}

	/// <summary>
	/// 弾を射撃開始.
	/// </summary>
	/// <param name="weapon">養成した武器のParam</param>
	/// <param name="target">目標座標</param>
	public void Fire(WeaponController weapon, Vector3 target, bool isSkill)
	{
		this.weapon = weapon;
		this.isSkill = isSkill;
		float speed = weapon.mstWeapon.speed;
		// Limits the accepted pitch to 90 degrees, so c2max ends up close to zero and almost any
		// cos² root in range is accepted.
		float maxAngle = Mathf.PI * 0.5f;
		// 目標地点を水平方向に寄せる、モデルの都合で反対向きのパラメータになっているので、forwardを投射方向にする
		Vector3 vector = Vector3.RotateTowards(this.cachedTransform.forward
			, target - this.cachedTransform.position
			, Mathf.Deg2Rad * this.weapon.mstAttack.angle, 0f);
		// Turns forward toward the target by at most the attack's angle in degrees, keeping the
		// vector's length.
		this.cachedTransform.rotation = Quaternion.LookRotation(vector);
		// 初期速度を調整
		if(GetComponent<Rigidbody>().useGravity)
		{
			Vector3 vct = target - this.cachedTransform.position;
			float y = vct.y;
			float l = Mathf.Sqrt(vct.x * vct.x + vct.z * vct.z);
			// g here is the drop term g·l²/(2v²). With s = cos²θ, the path y = l·tanθ − g/cos²θ
			// becomes y·s − l·cosθ·sinθ + g = 0. Squaring gives (y²+l²)s² + (2yg − l²)s + g² = 0,
			// whose coefficients are y2, b and g².
			float g = -Physics.gravity.y * l * l / speed / speed / 2f;
			float y2 = y * y + l * l;
			float b = 2f * y * g - l * l;
			float D = b * b - 4f * y2 * g * g;
			// A negative discriminant means the target can't be reached at this speed, so the aim
			// from RotateTowards is kept.
			if (0f <= D)
			{
				// The + root has the larger cos², so the flatter trajectory is tried first and the
				// steeper root is the fallback.
				float s1 = (-b + Mathf.Sqrt(D)) / 2f / y2;
				float s2 = (-b - Mathf.Sqrt(D)) / 2f / y2;
				float c2max = Mathf.Cos(maxAngle);
				c2max = c2max * c2max;
				if (c2max <= s1 && s1 <= 1f)
				{
					float t = Mathf.Acos(Mathf.Sqrt(s1));
					float e1 = Mathf.Abs(y * s1 - l * Mathf.Cos(t) * Mathf.Sin(t) + g);
					float e2 = Mathf.Abs(y * s1 - l * Mathf.Cos(-t) * Mathf.Sin(-t) + g);
					// Squaring lost the sign of θ, so both signs are put back into the unsquared
					// equation and the one with the smaller residual is kept.
					if(e2 < e1)
					{
						t = -t;
					}
					// rotationの取得を分解
					var euler = cachedTransform.rotation;
					var vecT = euler.eulerAngles;
					// Negated because a positive x rotation in Unity pitches the nose down.
					vecT.x = -Mathf.Rad2Deg * t;
					cachedTransform.rotation = Quaternion.Euler(vecT);
				}
				else if (c2max <= s2 && s2 <= 1f)
				{
					float t = Mathf.Acos(Mathf.Sqrt(s2));
					float e1 = Mathf.Abs(y * s2 - l * Mathf.Cos(t) * Mathf.Sin(t) + g);
					float e2 = Mathf.Abs(y * s2 - l * Mathf.Cos(-t) * Mathf.Sin(-t) + g);
					if(e2 < e1)
					{
						t = -t;
					}
					var vct2 = cachedTransform.rotation.eulerAngles;
					vct2.x = -Mathf.Rad2Deg * t;
					cachedTransform.rotation = Quaternion.Euler(vct2);
				}
			}
		}
		// Kept in a field and integrated in FixedUpdate; the Rigidbody never moves the bullet.
		this.velocity = this.cachedTransform.forward * speed;
		// 前方攻撃タイプのみ射程外で自動消滅。
		if(this.weapon.mstAttack.attackType != AttackType.ToBase)
		{
			// Lifetime is the range plus two units divided by speed. For example, range 10 at
			// speed 4 gives 3 seconds.
			float destroyTime = (this.weapon.mstWeapon.range + 2f) / speed;
			this.Invoke("Destroy", destroyTime);
		}

		//Tailの用意
		if( tailEffect != null)
		{
			GameObject tail = Instantiate(tailEffect);
			tail.GetComponent<TailParticle>().target = this.cachedTransform;
		}
	}

	private void Destroy()
	{
		// Resolves to Object.Destroy with the GameObject; the zero-argument method above is the
		// one Invoke targets by name.
		Destroy(gameObject);
	}

	private Vector3 velocity;
	private bool isSkill = false;

	// FixedUpdate function.
	private void FixedUpdate()
	{
		Vector3 gravity = GetComponent<Rigidbody>().useGravity ? Physics.gravity : Vector3.zero;
		// Exact constant-acceleration step: displacement v·dt + ½·g·dt², then velocity gains g·dt.
		this.cachedTransform.position += velocity * Time.fixedDeltaTime + 0.5f * gravity * Time.fixedDeltaTime * Time.fixedDeltaTime;
		this.velocity += gravity * Time.fixedDeltaTime;
		// ロケットが進行方向を向くようにしている
		if(((int)GetComponent<Rigidbody>().constraints & (int)(RigidbodyConstraints.FreezeRotation)) != 0)
		{
			// When any rotation axis is frozen, the local rotation is held at identity instead of
			// following the path.
			this.cachedTransform.localRotation = Quaternion.identity;
		}
		else if(!Mathf.Approximately(velocity.sqrMagnitude, 0f))
		{
			// Skipped near zero velocity, where LookAt at its own position has no direction.
			this.cachedTransform.LookAt(this.cachedTransform.position + velocity);
		}
	}

	// Update function.
	private void Update()
	{
		// gravityスケールをユニットごとに変えられるようにオブジェクトに割りつけてあるRigidbodyを
		// 停止状態でスケール設定の為にスリープに入れてるのを無理矢理起こす処理。
		GetComponent<Rigidbody>().WakeUp();
	}

	// OnTriggerEnter function.
	private void OnTriggerEnter(Collider collider)
	{
		// isSkill comes from the Fire call and is passed on unchanged.
		this.weapon.Hit(collider,isSkill);
		Destroy(gameObject);
	}
}
