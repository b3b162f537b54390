/*
 * Tracks groups of units that guard a treasure, optionally with a mimic, and drops a rarity-based
 * treasure box once no unit in a group is alive. Captured treasure ids, dead enemy ids and dead
 * mimic ids collect in lists exposed by the getters; Start seeds them from saved game info. Each
 * capture sends an effect to the counter, whose callback raises the displayed count. The icon and
 * counter fade after a quiet spell and stay shown while paused.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureBoxController : MonoBehaviour
{
	private class TreasureInfo
	{
		public List<UnitController> unitList;
		public UnitController mimic;
		public Treasure treasure;
	}
	
	/// <summary>
	/// Seconds the panel stays fully visible after a capture before fading out over one more
	/// second.
	/// </summary>
	private const float m_Span = 2.0f;
	
	public UISprite			m_Icon;
	public UILabel			m_Counter;
	public GameObject		PauseUI;
	public GameObject		getEffect;
	public GameObject		toGuiEffect;
	public GameObject		countUpEffect;
	public Transform		panel;
	
	public float						treasureDistance;
	public float						mimicDistance;
	public float 						treasureBoxDropHeight;
	public GameObject[]					TreasureBox;
	
	private List<TreasureInfo>			treasures = new List<TreasureInfo>();
	private List<int>					deadEnemies = new List<int>();
	private List<int>					deadMimics = new List<int>();
	private List<int>					captureTreasures = new List<int>();
	
	public static TreasureBoxController instance { get; private set; }
	
	public List<int> GetDeadEnemies()
	{
		return deadEnemies;
	}
	public List<int> GetDeadMimics()
	{
		return deadMimics;
	}
	public List<int> GetCaptureTreasures()
	{
		return captureTreasures;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	public void AddTreasureBox(List<UnitController> unitList, UnitController mimic, Treasure treasure)
	{
		if (mimic != null)
		{
			GameObject go = Instantiate(UnitParam.instance.mimicAppear);
			go.transform.parent = mimic.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
		
		treasures.Add(new TreasureInfo
		{
			unitList = unitList,
			mimic = mimic,
			treasure = treasure,
		});
	}
	
	public void OnEnemyDead(UnitController unit)
	{
		// Only positive enemy ids are deduplicated; a repeated id returns early so that enemy is
		// not handled twice.
		if (0 < unit.enemyId)
		{
			if (deadEnemies.Exists(it => it == unit.enemyId))
				return;
			deadEnemies.Add(unit.enemyId);
		}
		
		if (unit.hp <= 0)
		{
			// A dead unit that is a group's mimic captures that group's treasure at once, with no
			// box.
			TreasureInfo ti = treasures.Find(t => (t.mimic == unit));
			if ((ti != null) && (ti.treasure != null))
			{
				captureTreasures.Add(ti.treasure.id);
				m_T = 0f;
				
				EffectBegin(unit.cachedTransform.position, m_Counter.transform.position);
				
				if ((ti.treasure.is_mimic) && (ti.treasure.mimic != null))
				{
					deadMimics.Add(ti.treasure.mimic.id);
				}
			}
		}
		
		// Only the first group containing the unit is checked.
		TreasureInfo info = treasures.Find(t => t.unitList.Contains(unit));
		if (info == null)
			return;
		
		// The box is placed at the center unit's navigation point for treasureDistance, facing the
		// leader when there is one.
		if ((info.treasure != null) && (info.unitList.Find(u => !u.isDead) == null))
		{
			Vector3 p = GameController.instance.centerUnit.GetNavigationPoint(treasureDistance);
			Quaternion q;
			if (GameController.instance.leader != null)
				q = Quaternion.LookRotation(GameController.instance.leader.cachedTransform.position - p);
			else
				q = Quaternion.identity;
			GameObject go = Instantiate(
				TreasureBox[info.treasure.rarity],
				p, q) as GameObject;
			TreasureBox box = go.GetComponent<TreasureBox> ();
			box.treasure = info.treasure;
			
			if (info.mimic != null)
			{
				box.mimic = info.mimic;
			}
		}
	}

	public void PickupBox(Treasure treasure, TreasureBox box)
	{
		if (treasure != null)
		{
			captureTreasures.Add(treasure.id);
			m_T = 0f;

			if (getEffect != null)
			{
				Instantiate(getEffect, box.transform.position, box.transform.rotation);
			}

			EffectBegin(box.transform.position, m_Counter.transform.position);
		}
	}

	/// <summary>
	/// Seconds since the last capture or pause; 3 gives f = 1 - min(max(0, 1), 1) = 0, so the panel
	/// starts hidden.
	/// </summary>
	float m_T = 3f;
	
	
	private void EffectBegin(Vector3 from, Vector3 to)
	{
		GameObject go = Util.Instantiate(toGuiEffect, panel);
		CoinGetEffect cge = go.GetComponent<CoinGetEffect>();

		cge.Begin(
			from,
			new Vector3(0.5f, 0.5f, 0),
			to,
			() => {
				IncreaseCount();
			}
		);

	}
		
	int m_DispCount = 0;
	public void IncreaseCount()
	{
		m_DispCount++;
		m_Counter.text = m_DispCount.ToString();
		
		if (countUpEffect != null)
		{
			Util.Instantiate(countUpEffect, m_Counter.transform);
		}
	}
	
	void UpdatePanel()
	{
		// Example: m_T = 2.5 gives f = 1 - min(0.5, 1) = 0.5; up to m_Span f is 1, from 3 on it is
		// 0.
		float f = 1f - Mathf.Min(Mathf.Max(0f, m_T - m_Span), 1f);
		m_Icon.alpha = f;
		m_Counter.alpha = f;
	}
	
	void Start()
	{
		if (Map.instance.gameInfo != null)
		{
			// A resumed game shows the earlier capture count and carries over the continue lists.
			m_DispCount = Map.instance.gameInfo.captureTreasures.Count;
			captureTreasures.AddRange(Map.instance.gameInfo.continueCaptureTreasures);
			deadMimics.AddRange(Map.instance.gameInfo.continueDeadMimics);
		}
		
		m_Counter.text = m_DispCount.ToString();
		m_T = 3f;
		UpdatePanel();
	}
	
	void Update()
	{
		m_T += TimeProxy.deltaTime;

		// While the pause UI is open the timer is held at zero, keeping the panel visible.
		if (PauseUI.activeSelf)
		{
			m_T = 0;
		}

		UpdatePanel();
	}
}
