/*
 * Loads a boss-appearance effect prefab asynchronously in Start and then, each frame, attaches one
 * instance under the current boss once both exist. After the boss dies, it fades the effect by
 * lowering every child particle system's emission rate each frame. OnDestroy destroys the instance
 * that was created.
 */
using UnityEngine;

public class BossEffect : MonoBehaviour {

	private GameObject BossEffect_Ref = null;
	private GameObject BossEffect_Inst= null;
	void OnDestroy() {
		if( null != BossEffect_Ref ) {
			BossEffect_Ref = null;
		}
		if( null != BossEffect_Inst ) {
			GameObject.Destroy(BossEffect_Inst);
			BossEffect_Inst = null;
		}
	}

	// Use this for initialization
	void Start () {
		//デカイ味方部隊時の演出
		if( null == BossEffect_Ref ) {
			AssetBundleController.instance.LoadAsset(
				 "Effect/BossAppearance.prefab"							// ファイル名.
				,false											// keepパラメータ.
				,new AssetBundleController.OnLoadDelegate( 					// SucceededDelegate関数.
					delegate( Object o ) 							// 引数はロードされたオブジェクト.
					{
						// If the loaded object isn't a GameObject, the reference stays null and
						// Update never creates the effect.
						BossEffect_Ref = o as GameObject;
						return null;
					}
				)
				,null													// FailedDelegate関数.
			);
		}
	}
	
	// Update is called once per frame
	void Update () {

		UnitController unit = GameController.instance.boss;
		if( null == unit )	return;

		//クリエイト
		if( null == BossEffect_Inst && null != BossEffect_Ref ) {
			// Created once per component, since it runs only while no instance exists yet.
			BossEffect_Inst = Util.Instantiate( BossEffect_Ref, unit.transform );
			BossEffect_Inst.transform.parent = unit.transform;
		}

		//用が済んだらフェイドアウト
		if( null != BossEffect_Inst && unit.isDead ) {
			ParticleSystem[] particle = BossEffect_Inst.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem p in particle) {
				// Lowers the rate by 0.1 per frame and then clamps to zero, so a rate of 1.0
				// reaches zero in about ten frames.
				if( 0.1f < p.emissionRate ) {
					p.emissionRate -= 0.1f;	//フェード色々試したんだけどこれが一番速いしちょうど良い
				} else {
					p.emissionRate = 0f;
				}
			}
		}
	}
}
