/*
 * Keeps the player's in-battle coin count as a singleton. Start sets the cap, the starting amount
 * and the per-second income from stage master data, then a repeating one-second tick adds income
 * while the game state is InGame. All changes go through SetCoin, which clamps to the cap and
 * refreshes the labels. Other objects add coins through Begin or IncreaseCoin and spend them with
 * ConsumeCoin. ScatterCoin breaks an amount into coin prefabs that are thrown into the scene one
 * by one.
 */
using UnityEngine;
using System.Collections;

public class CoinController : MonoBehaviour {

	public float coinPerSecond { get; private set; }
	public int maxCoin { get; private set; }
	public int dropCoin { get; private set; }
	public int Coin {
		get { return (int)coin; }
	}
	public static CoinController instance { get; private set; }
	public UILabel[] coinLabels;
	public Transform panel;
	public GameObject countUpEffect;
	public Transform coinTarget;
	public GameObject coin1;
	public GameObject coin5;
	public GameObject coin10;
	public GameObject coin100;

    private Color Over30 = new Color(0.6313726f, 1.0f, 0.8156863f, 1.0f);
	private UILabel UIL_CrystalNum;
	private float coin;

	void Awake() {
		instance = this;
	}

	void Start() {
		// コインを１秒ごとに増やす
		InvokeRepeating("AddCoinPerSecond", 1f, 1f);

		int startItemCost = 0;
		// The continue amount is used only on maps after the first, and falls back to 0 when there
		// is no game info. If the stage master is missing, the cap and income stay 0.
		if (Map.instance.gameInfo != null) {
			startItemCost = Map.instance.gameInfo.continueCoin;
		}
        if ( StageLoader.mstStage != null )
        {
		    maxCoin = StageLoader.mstStage.maxCrystal;
		    if (StageLoader.mapOrder == 0) {			
			    SetCoin(StageLoader.mstStage.initialCrystal);
		    } else {
			    SetCoin(startItemCost);
		    }
		    coinPerSecond = StageLoader.mstStage.incrementalCrystal;
        }
		dropCoin = 5;

        if (null != coinTarget)
        {
            UIL_CrystalNum = coinTarget.gameObject.GetComponent<UILabel>();
        }
    }

    void SetCoin(float value) {
		// Labels show the truncated total capped at 99999, so 42.9 coins with a cap of 100 reads
		// 42.
		coin = Mathf.Min(value, maxCoin);
		foreach (UILabel uil in coinLabels) {
			uil.text = Mathf.Min(99999, (int)coin).ToString();
		}
        if (null != UIL_CrystalNum)
        {
            if (null != instance)
            {
                // At 30 or more coins the crystal label takes the Over30 tint, otherwise plain
                // white.
                if (30 <= CoinController.instance.Coin)
                {
                    UIL_CrystalNum.color = Over30;
                }
                else
                {
                    UIL_CrystalNum.color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }
    }

    void AddCoinPerSecond() {
		if (GameController.instance.state == GameController.State.InGame) {
			SetCoin(coin + coinPerSecond);
		}
	}

	public void OnLoadMap() {
	}

	public void Begin(Vector3 from, int coin, GameObject coinGetEffect) {
		if (coinGetEffect == null) {
			IncreaseCoin(coin);
		} else {
			var obj = Util.Instantiate(coinGetEffect, panel);
			var script = obj.GetComponent<CoinGetEffect>();
			// Coins are credited only when the effect invokes this callback, not when Begin
			// returns.
			script.Begin(from, new Vector3(0.5f, 0.5f, 0), coinTarget.position, () => {
				IncreaseCoin(coin);
			});
		}
	}

	public void IncreaseCoin(int coin) {
		if (countUpEffect != null) {
			Util.Instantiate(countUpEffect, coinTarget);
		}
		foreach (UILabel uil in coinLabels) {
			uil.text = Mathf.Min(99999, coin).ToString();
			// Each label needs a TweenScale component, and its pop animation is restarted from the
			// beginning on every gain.
			TweenScale ts = uil.GetComponent<TweenScale>();
			ts.ResetToBeginning();
			ts.Play();
		}
		SetCoin(this.coin + coin);
	}

	public void ConsumeCoin(int amount) {
		SetCoin(coin - amount);
	}

	// コインを散らばらせる
	public void ScatterCoin(int coinAmount, Vector3 position) {
		StartCoroutine(_ScatterCoin(coinAmount, position));
	}

	IEnumerator _ScatterCoin(int coinAmount, Vector3 position) {
		// Splits the amount greedily into 100, 10, 5 and 1 coin prefabs, spawning one every 0.05
		// s, so 27 becomes 10, 10, 5, 1, 1. Zero or negative amounts spawn nothing.
		while (0 < coinAmount) {
			if (100 <= coinAmount) {
				coinAmount -= 100;
				CoinObject.Scatter(coin100, position);
			} else if (10 <= coinAmount) {
				coinAmount -= 10;
				CoinObject.Scatter(coin10, position);
			} else if (5 <= coinAmount) {
				coinAmount -= 5;
				CoinObject.Scatter(coin5,  position);
			} else {
				coinAmount -= 1;
				CoinObject.Scatter(coin1,  position);
			}
			yield return new WaitForSeconds(0.05f);
		}
	}

}
