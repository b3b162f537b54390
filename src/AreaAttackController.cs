/*
 * Runs a timed area hit. Fire stores the weapon and skill flag and starts Run, which keeps child
 * colliders off until startTime, then switches them on as triggers for the rest of the window
 * before destroying the object. While the colliders are on, each trigger entry is passed to the
 * weapon.
 */
using UnityEngine;
using System.Collections;

public class AreaAttackController : MonoBehaviour {

	[SerializeField] float startTime;
	[SerializeField] float endTime;

	[SerializeField] GameObject splashEffect;

	public WeaponController weapon { get; private set; }

	// 攻撃がスキル攻撃かそうでないかを識別するため
	private bool isSkill;

	void Awake()
	{
		// Collider.OnTriggerEnterが飛んでくるためにRigidbodyが必要。
		// わざわざ親にRigidbodyをつけても物理くん的にあんまりよくはなさそうだし、ドーム毎に親が違えば処理が分断される問題があるので直に。
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null)
		{
			rigidbody = gameObject.AddComponent<Rigidbody>();
		}
		// Kinematic so that forces do not move the body; it is there only for trigger events.
		rigidbody.isKinematic = true;
	}

	public void Fire(WeaponController weapon, bool isSkill)
	{
		this.weapon = weapon;
		this.isSkill = isSkill;
		StartCoroutine(Run());
	}

	IEnumerator Run()
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders)
		{
			collider.isTrigger = true;
			collider.enabled = false;
		}

		// 始まるまで
		yield return new WaitForSeconds(startTime);

		foreach (Collider collider in colliders)
		{
			collider.enabled = true;
		}
		if (splashEffect != null)
		{
			Util.RootEffectInstantiate(splashEffect, transform);
		}

		// The active window is measured from startTime, e.g. start 0.2 and end 0.5 give 0.3
		// seconds. The loop still runs one frame when the window is zero.
		float endTime_ = Mathf.Max(0.0f, endTime - startTime);
		for (float t = 0.0f; t <= endTime_; t += Time.deltaTime)
		{
			GetComponent<Rigidbody>().WakeUp();	// シミュレータを起こさないとOnTriggerEnterが飛んでこない
			yield return 0;
		}
		Destroy(gameObject);
	}

	void OnTriggerEnter(Collider collider)
	{
		weapon.Hit(collider, isSkill);
	}
}
