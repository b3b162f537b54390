/*
 * Fills one list row with the raid stage at this row's index in Player.raidstages. The row shows
 * the boss name and level, the finder, HP as a label and a fill bar, and a boss image that
 * IconManager loads asynchronously. SetContent binds the row to its owner and index and draws it
 * once. Update then redraws the countdown and the button states about once per second, using the
 * shorter of the boss time and the selected event's time. PanelUpdate, shared by both, decides
 * which action buttons and masks are active. Every button handler forwards its own name to the
 * owner's MessageTarget, with this row as the argument.
 */
using UnityEngine;

public class AdvanceBossListContent : CameraListViewContent
{
	[SerializeField] protected UILabel m_BossName = null;
	[SerializeField] protected UILabel m_FoundUser = null;
	[SerializeField] protected UILabel m_ActiveMembers = null;
	[SerializeField] protected UILabel m_CountDown = null;
	[SerializeField] protected UILabel m_Interval = null;
	[SerializeField] protected UILabel m_BossHPLabel = null;
	[SerializeField] protected UISprite m_BossHPBar = null;
	[SerializeField] protected GameObject m_RequestingSupport = null;
	[SerializeField] protected GameObject m_RequestedSupport = null;
	[SerializeField] protected GameObject m_FirstAttack = null;
	[SerializeField] protected GameObject m_SupportAttack = null;
	[SerializeField] protected GameObject m_Attack = null;
	[SerializeField] protected GameObject m_Reward = null;
	[SerializeField] protected GameObject m_Delete = null;
	[SerializeField] protected GameObject m_FinishMask = null;
	[SerializeField] protected UIIcon m_BossImage = null;
	[SerializeField] protected GameObject m_BossImageCenter = null;
	private CameraListView m_Owner = null;
	private int m_Index = 0;
	private UIDragCamera2[] m_DragCamera2s = null;

	/// <summary>
	/// Real seconds gathered since the last once-per-second refresh in Update.
	/// </summary>
	private float m_TimeSpan = 0.0f;		// 経過時間
	/// <summary>
	/// Starting at -1 makes the first Update refresh at once. If realtimeSinceStartup is 3.0 on
	/// that frame, 3.0 - (-1) = 4.0 is added, which is already at least 1.
	/// </summary>
	private float m_Now = -1.0f;

	//--------------------------------
	// プロパティ
	public CameraListView Owner { get { return this.m_Owner; } }
	public int Index { get { return this.m_Index; } }

	//--------------------------------
	// Unityメソッド
	private void Awake()
	{
		// Cached once so that each SetContent can point every child drag handler at the owner's
		// draggable camera without searching the hierarchy again.
		this.m_DragCamera2s = this.gameObject.GetComponentsInChildren<UIDragCamera2>();
	}

	private void OnDestroy()
	{
		{
			// Clears the image and unlinks OnLoadIcon, the callback that SetContent passes to
			// IconManager.LoadFull.
			if (this.m_BossImage != null)
			{
				this.m_BossImage.IconDataRef = null;
			}
			IconManager.GetInstance().DelegateUnlink(this.OnLoadIcon);
		}
	}


	//--------------------------------
	// メソッド

	// アイコンロード呼出し先
	private void OnLoadIcon(IconDataRef icon)
	{
		// A null result leaves the image unchanged. SetContent clears IconDataRef before loading,
		// so a failed load leaves the image empty rather than showing the previous boss.
		if (icon != null)
		{
            m_BossImage.IconDataRef = icon;
            // Height is fixed at 512 and the width keeps the image's aspect. An aspect of 0.75
            // gives 384 x 512.
            m_BossImage.width = Mathf.RoundToInt(512.0f * icon.Data.ImageAspect);
			m_BossImage.height = 512;
			Vector3 tmpPos = m_BossImageCenter.transform.localPosition;
            // Shifts the image so that its ImageCenter lands on m_BossImageCenter. A center of
            // (0.5, 0.5) gives no shift. A center x of 0.25 at width 384 moves the image right by
            // 384 * 0.25 = 96.
            Vector3 newPos = new Vector3(tmpPos.x + m_BossImage.width * (0.5f - icon.Data.ImageCenter.x),
                                         m_BossImageCenter.transform.localPosition.y + m_BossImage.height * (0.5f - icon.Data.ImageCenter.y),
			                             0.0f);
			m_BossImage.transform.localPosition = newPos;
		}
	}

	/// <summary>
	/// Positive remainingTime means time is still left, and positive intevalTime means the wait
	/// since the last attack has not run out. Both arrive already negated by the callers.
	/// </summary>
	private void PanelUpdate(RaidStage raidstage, double remainingTime, double intevalTime)
	{
		string strRemainingTime = Util.TimeToRemainingTime(remainingTime);
		string strIntevalTime = Util.TimeToRemainingTime(intevalTime);

		if (0.0 < remainingTime)
		{
			// Once the time has run out, the countdown is blanked. The interval text below is
			// still written even when it is zero or negative.
			this.m_CountDown.text = "あと" + strRemainingTime;
		}
		else
		{
			this.m_CountDown.text = string.Empty;
		}
		this.m_Interval.text = "(あと" + strIntevalTime + ")";

		// The live state needs both time left and a boss above 0 HP. Otherwise the row is treated
		// as finished and only Reward or Delete can show.
		if (0.0 < remainingTime && 0 < raidstage.hp)
		{// 継続中　かつ　ボスが生存中
			// Only the finder sees the support-request toggle. Exactly one of the requesting and
			// requested objects is active, depending on whether request is 0.
			if (raidstage.found_user_id == Player.user.id)
			{// 発見者が自分の場合
				
				if (raidstage.request == 0)
				{// 救援要請していない
					this.m_RequestingSupport.SetActive(true);
					this.m_RequestedSupport.SetActive(false);
				}
				else
				{// 救援要請済み
					this.m_RequestingSupport.SetActive(false);
					this.m_RequestedSupport.SetActive(true);
				}
				

				// The finder gets the first-attack button when restart_at is the zero timestamp or
				// the interval has elapsed. Otherwise the finder gets the normal attack button.
				if (string.Compare("0000-00-00 00:00:00", raidstage.restart_at) == 0 || intevalTime <= 0.0)
				{// 初撃
					this.m_FirstAttack.SetActive(true);
					this.m_Attack.SetActive(false);
				}
				else
				{// 通常撃
					this.m_FirstAttack.SetActive(false);
					this.m_Attack.SetActive(true);
				}

				this.m_SupportAttack.SetActive(false);
			}
			else
			{// 発見者が自分以外の場合(支援できる場合)
				// For other players, a zero restart_at shows the support attack. After that, the
				// first or normal attack is chosen by the interval, just as it is for the finder.
				if (string.Compare("0000-00-00 00:00:00", raidstage.restart_at) == 0)
				{// 初撃
					this.m_SupportAttack.SetActive(true);
					this.m_FirstAttack.SetActive(false);
					this.m_Attack.SetActive(false);
				}
				else
				{// 通常撃
					this.m_SupportAttack.SetActive(false);
					if (intevalTime <= 0.0)
					{// 初撃
						this.m_FirstAttack.SetActive(true);
						this.m_Attack.SetActive(false);
					}
					else
					{// 通常撃
						this.m_FirstAttack.SetActive(false);
						this.m_Attack.SetActive(true);
					}
				}
				// Support-request objects are hidden for anyone who is not the finder.
				this.m_RequestingSupport.SetActive(false);
				this.m_RequestedSupport.SetActive(false);
			}

			this.m_Reward.SetActive(false);
			this.m_Delete.SetActive(false);
			this.m_FinishMask.SetActive(false);
		}
		else
		{// 終了/報酬受け取り　or　時間切れ/削除(自分用)のみ
			// In the finished state, every attack and support button is hidden before Reward or
			// Delete is chosen.
			this.m_RequestingSupport.SetActive(false);
			this.m_RequestedSupport.SetActive(false);
			this.m_FirstAttack.SetActive(false);
			this.m_SupportAttack.SetActive(false);
			this.m_Attack.SetActive(false);
			
			// A zero restart_at shows Delete. Any other value shows Reward.
			if (string.Compare("0000-00-00 00:00:00", raidstage.restart_at) == 0)
			{// 挑戦フラグがfalseのため救済有り
				this.m_Reward.SetActive(false);
				this.m_Delete.SetActive(true);
			}
			else
			{
				this.m_Reward.SetActive(true);
				this.m_Delete.SetActive(false);
			}
			// The finish mask shows only in this branch. The live branch always hides it, so a row
			// that is reused after finishing is redrawn correctly.
			this.m_FinishMask.SetActive(true);
		}
	}
	
	//--------------------------------
	// 継承メソッド
	public override void SetContent(CameraListView owner, int index)
	{
		// システム
		this.m_Owner = owner;
		this.m_Index = index;

		// The null check sits in the loop condition, so the loop simply runs zero times if Awake
		// found nothing.
		for (int i = 0; this.m_DragCamera2s != null && i < this.m_DragCamera2s.Length; ++i)
		{
			this.m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
		}

		// With no raid stages, only the owner, index and drag cameras are set. The labels keep
		// whatever the row last showed.
		if (Player.raidstages.Length == 0)
		{
			return;
		}

		// ユニット情報
		MstUnit.Param mstUnit = MstUnit.instance.Search(Player.raidstages[index].mst_unit_id);
		int unitLevel;
		int unitHp;
		int unitAttack;
		int unitPower;
		// Of these level-based values, only unitHp is used below, as the boss's full HP.
		PlayerUtils.UnitLevelCorrelatedParameters(Player.raidstages[index].mst_unit_id, Player.raidstages[index].lv, false, out unitLevel, out unitAttack, out unitHp, out unitPower);

		// ボス情報
		this.m_BossName.text = (mstUnit.name + " Lv." + Player.raidstages[index].lv.ToString());

		// 挑戦情報
		this.m_FoundUser.text = "発見者：" + Player.raidstages[index].found_user_name;
		// 挑戦情報
		this.m_ActiveMembers.text = string.Empty;
		// ボスのHP情報
		this.m_BossHPLabel.text = Player.raidstages[index].hp.ToString();
		// The bar is current HP over full HP at this level. For example, 300 of 1200 gives a fill
		// of 0.25.
		this.m_BossHPBar.fillAmount = (float)Player.raidstages[index].hp / (float)unitHp;

		System.DateTimeOffset timeNow = System.DateTimeOffset.UtcNow;
		// Both spans are negated so that a positive value means time remains, which is the sign
		// PanelUpdate expects.
		double TimeRemaining = -PlayerUtils.ServerTimeSpan(Player.raidstages[index].end_at, timeNow);
		double IntevalTime = -PlayerUtils.ServerTimeSpan(Player.raidstages[index].restart_at, timeNow);
		this.PanelUpdate(Player.raidstages[index], TimeRemaining, IntevalTime);

		// アイコン
		// ローカルのキャッシュをクリアしてアイコンの再ロードを行う
		this.m_BossImage.IconDataRef = null;
		// Uses the unit's model id when it is non-zero and falls back to its own id otherwise.
		// OnLoadIcon receives the result.
		IconManager.GetInstance().LoadFull(ResourceNames.ModelFull((mstUnit.model != 0)?(mstUnit.model):(mstUnit.id)), string.Empty, this.OnLoadIcon);
	}

	private void Update()
	{
		var now = Time.realtimeSinceStartup;
		// Mathf.Max keeps a negative delta from reducing the accumulated time.
		this.m_TimeSpan += Mathf.Max(0, now - this.m_Now);

		this.m_Now = now;
		// The panel is redrawn at most once per second of real time, not every frame. The
		// accumulator resets to 0, so any remainder past 1 second is dropped.
		if (1.0f <= this.m_TimeSpan)
		{
			this.m_TimeSpan = 0.0f;

			System.DateTimeOffset timeNow = System.DateTimeOffset.UtcNow;
			var mEvent = MstEvent.instance.Search(MenuGameData.GetInstance().SelectEvent);
			// Nothing is refreshed when the selected event cannot be found or there are no raid
			// stages.
			if (mEvent != null && Player.raidstages.Length > 0)
			{
				// ボスの残り時間
				double bossTimeRemaining = -PlayerUtils.ServerTimeSpan(Player.raidstages[this.Index].end_at, timeNow);
				// 前回の挑戦からの時刻
				double IntevalTime = -PlayerUtils.ServerTimeSpan(Player.raidstages[this.Index].restart_at, timeNow);
				// イベントの残り時間
				double eventTimeRemaining = -PlayerUtils.ServerTimeSpan(mEvent.endAt, timeNow);

				// Passing the shorter of the boss and event times makes the row show its finished
				// state once the event ends, even if the boss itself still has time left. The
				// times are narrowed to float for Mathf.Min.
				this.PanelUpdate(Player.raidstages[this.Index], Mathf.Min((float)bossTimeRemaining, (float)eventTimeRemaining), IntevalTime);
			}
		}
	}

	//--------------------------------
	//Call From UIButtonSoundEvents.cs

	// 救援要請
	public void OnAClick()
	{
		if (this.m_Owner != null)
		{
			// DontRequireReceiver lets the message go unhandled without a Unity error. The
			// receiver gets this row and can read Index to find the raid stage.
			this.m_Owner.MessageTarget.SendMessage("OnAClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 支援して撃破報酬を受け取る
	public void OnBClick()
	{
		if (this.m_Owner != null)
		{
			// The same forwarding as OnAClick, under this method's name.
			this.m_Owner.MessageTarget.SendMessage("OnBClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 撃破して撃破報酬を受け取る
	public void OnCClick()
	{
		if (this.m_Owner != null)
		{
			this.m_Owner.MessageTarget.SendMessage("OnCClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 救援要請
	public void OnRequestingSupport() {
		if (this.m_Owner != null)
		{
			// Forwarded for the request-support button, which PanelUpdate shows only to the finder
			// before a request is made.
			this.m_Owner.MessageTarget.SendMessage("OnRequestingSupport", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 救援済み
	public void OnRequestedSupport() {
		if (this.m_Owner != null)
		{
			this.m_Owner.MessageTarget.SendMessage("OnRequestedSupport", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 初撃準備
	public void OnFirstAttack() {
		if (this.m_Owner != null)
		{
			// Forwarded for the first-attack button, shown when restart_at is zero or the interval
			// has elapsed.
			this.m_Owner.MessageTarget.SendMessage("OnFirstAttack", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// 支援撃破アタック
	public void OnSupportAttack() {
		if (this.m_Owner != null)
		{
			// Forwarded for the support-attack button, which is shown only to players other than
			// the finder.
			this.m_Owner.MessageTarget.SendMessage("OnSupportAttack", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 通常撃破アタック
	public void OnAttack() {
		if (this.m_Owner != null)
		{
			this.m_Owner.MessageTarget.SendMessage("OnAttack", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 報酬受け取り
	public void OnReward()
	{
		if (this.m_Owner != null)
		{
			// Forwarded for the Reward button, shown once the stage has finished with a non-zero
			// restart_at.
			this.m_Owner.MessageTarget.SendMessage("OnReward", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// 削除
	public void OnDelete()
	{
		if (this.m_Owner != null)
		{
			// Forwarded for the Delete button, shown once the stage has finished with a zero
			// restart_at.
			this.m_Owner.MessageTarget.SendMessage("OnDelete", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
