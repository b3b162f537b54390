/*
 * Represents a collectible coin in the world. Touching its trigger collider destroys it, shows
 * optional pickup effects and credits its value through CoinController. Scatter spawns a coin and
 * throws it along a random path of ground points snapped to the NavMesh, and the coin collects
 * itself when the flight ends.
 */
using System;
using UnityEngine;

public class CoinObject : MonoBehaviour {
	public int coin = 1;
	public GameObject getEffect;
	public GameObject toGuiEffect;
	public GameObject getCoinLabel;
	public float[] time = new float[] {
		1.5f, 1.0f, 0.5f
	};

	private bool getCoin;
	
	void OnTriggerEnter(Collider collision) {
		GetCoin();
	}

	public void GetCoin() {
		if (getEffect != null) {
			Instantiate(getEffect, transform.position, transform.rotation);
		}
		// Unity defers the destruction to the end of the frame, so transform.position is still
		// valid for the label and the credit below.
		Destroy(gameObject);
		if (getCoinLabel != null) {
			GameObject label = Instantiate(getCoinLabel);
			label.GetComponentInChildren<UILabel>().text = coin.ToString();
			label.GetComponent<UI3dPosition>().targetPosition = transform.position;
			Transform trans = label.transform;
			Vector3 pos = trans.localPosition;
			Vector3 scale = trans.localScale;
			Quaternion rot = trans.localRotation;
			// Setting parent keeps the world transform, so the local values saved above are
			// restored to lay out the label relative to the panel.
			trans.parent = CoinController.instance.panel;
			trans.localPosition = pos;
			trans.localScale = scale;
			trans.localRotation = rot;
		}
		PlayerGetCoin();
		CoinController.instance.Begin(transform.position, coin, toGuiEffect);
	}

	void PlayerGetCoin() {
		if (getCoin == false) {
			getCoin = true;
		}
	}

	public static void Scatter(GameObject coinPrefab, Vector3 position) {
		var item = (GameObject)Instantiate(coinPrefab, position, Quaternion.identity);
		var script = item.GetComponent<CoinObject>();
		script.PlayerGetCoin();

		// NaveMesh上にいるかを判別する
		// コインを投げる軌道を格納
		Vector3[] pos = new Vector3[script.time.Length + 1];
		pos[0] = position;
		var nowPos = position;
		bool IsOnNavMesh = true;

        // Up to five random horizontal directions are tried. With the default times the path steps
        // 1.5, 1.0 and 0.5 units outward, and each point must lie within 5 units of the NavMesh.
        for (int i = 0; i < 5; i++)
        {
            nowPos = position;
            IsOnNavMesh = true;
            float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
            Vector3 randomDirection = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));

            for (int j = 0; j < script.time.Length; j++)
            {
                nowPos += randomDirection * script.time[j];
                NavMeshHit hit;
                if (!NavMesh.SamplePosition(nowPos, out hit, 5.0f, NavMesh.AllAreas))
                {
                    IsOnNavMesh = false;
                    break;
                }
                else
                {
                    pos[j + 1] = hit.position;
                }
            }
            if (IsOnNavMesh)
            {
                break;
            }
        }
        // If all five attempts fail, the value is credited at once without a flight.
        if (!IsOnNavMesh)
        {
            CoinController.instance.IncreaseCoin(script.coin);
            Destroy(item);
            return;
        }
        
		script.StartCoroutine(script.ScatterCoin(pos));
	}

	private System.Collections.IEnumerator ScatterCoin(Vector3[] pos) {
		// The collider is removed so the coin cannot be picked up mid-flight.
		Destroy(GetComponent<Collider>());

		var trans = transform;

		for (int i=0;i<time.Length;++i) {
			float t = 0;
			//係数を簡略化
			var vy = -0.5f * time[i] * Physics.gravity;
			while (t < time[i]) {
				//座標を制御
				trans.position = Vector3.Lerp(pos[i], pos[i+1], t / time[i]) + vy * t + 0.5f * Physics.gravity * t * t;
				yield return 0;
				t += Time.deltaTime;
			}
		}

		GetCoin();
	}
}
