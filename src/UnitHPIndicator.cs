/*
 * Shows a unit's HP, or a friend's leader HP, as a number and a fill gauge. It refreshes at most
 * once per second of real time, and only after Player is initialized. SetUnit and SetFriend choose
 * the source, each clearing the other, and reset the clock so that Update refreshes on the next
 * frame.
 */
using UnityEngine;

public class UnitHPIndicator : MonoBehaviour
{
	[SerializeField] private UILabel m_LblHP;

	[SerializeField] private UISprite m_LifeGauge;

	// 引数で渡されたユニットのステータス情報用．
	private Unit m_Unit;
	private Friend m_Friend;

	// UI更新までの時間間隔．
	private float m_TimeSpan;

	// 直近のフレームの時刻を記録．
	private float m_Now = -1;

	public void SetUnit(Unit unit)
	{
		m_Unit = unit;
		m_Friend = null;

		// realtimeSinceStartup is never negative, so with m_Now at -1 the next Update adds at
		// least 1 second and refreshes at once instead of waiting up to a second.
		m_Now = -1;
	}

	public void SetFriend(Friend friend)
	{
		m_Unit = null;
		m_Friend = friend;

		m_Now = -1;
	}

	void Update()
	{
		// 直近のフレームから経過した時間を時間間隔にプラスする．
		float now = Time.realtimeSinceStartup;
		// Max(0, ...) keeps a backwards time step from shrinking the accumulated interval.
		m_TimeSpan += Mathf.Max(0.0f, now - m_Now);
		m_Now = now;

		if (m_TimeSpan >= 1.000f && Player.initialized) {
			m_TimeSpan = 0.0f;

			// With no source set, both values stay 1, so the label reads 1 and the gauge is full.
			int currentHp = 1;
			int maxHp = 1;
			if (m_Unit != null) {
				int maxLevel, limitBreakLevel, clippedLevel;

				PlayerUtils.UnitLevelCorrelatedParameters(m_Unit.mst_id, m_Unit.level, true, out maxLevel, out limitBreakLevel, out maxHp, out clippedLevel);
				currentHp = Player.UnitHP(m_Unit, maxHp);
			}
			else if (m_Friend != null) {
				int maxLevel, limitBreakLevel, clippedLevel;
				PlayerUtils.UnitLevelCorrelatedParameters(m_Friend.leader_unit.mst_id, m_Friend.leader_unit.level, true, out maxLevel, out limitBreakLevel, out maxHp, out clippedLevel);

				// A friend's leader has no tracked damage here, so it is always shown at full HP.
				currentHp = maxHp;
			}

			if (m_LblHP != null) {
				m_LblHP.text = currentHp.ToString();
			}

			if (m_LifeGauge != null) {
				// Max(1, maxHp) keeps the divisor at least 1, so an hp of zero cannot divide by zero.
				m_LifeGauge.fillAmount = (float)currentHp / (float)Mathf.Max(1, maxHp);
			}
		}
	}
}
