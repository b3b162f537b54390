/*
 * Keeps the header's rank, stone, coin, respect point, rank bar, present-box button and
 * friend-pending caution in step with Player data, refreshing them about once per real-time second
 * rather than every frame. Update calls BaseControlUpdate, which adds elapsed realtimeSinceStartup
 * to m_TimeSpan and refreshes only once at least one second has built up and Player is
 * initialized. Widgets left unassigned are skipped. Subclasses call BaseControlUpdate from their
 * own Update so that they share this timer.
 */
using UnityEngine;

public class HeaderBaseControl : SubPageContent
{
	/// <summary>
	/// Setting m_Now two seconds back makes the next BaseControlUpdate add at least 2.0 to
	/// m_TimeSpan, so the header refreshes on the first frame after the page opens.
	/// </summary>
	public override void BeginPageIn( WinMoniker thisMoniker ) { this.m_Now = Time.realtimeSinceStartup-2.0f; }
	public override void EndPageIn( WinMoniker thisMoniker ) { }

	public override void BeginPageOut( WinMoniker thisMoniker ) { }
	public override void EndPageOut( WinMoniker thisMoniker ) { }

	/// <summary>
	/// ヘッダー共通機能.
	/// </summary>
	protected void BaseControlUpdate()
	{
		float now = Time.realtimeSinceStartup;
		// Negative gaps are clamped to zero. With the starting m_Now of -1 and now at 0.3, the
		// first frame adds 1.3 and a refresh happens at once.
		this.m_TimeSpan += Mathf.Max(0.0f, now - this.m_Now);
		this.m_Now = now;
		// While Player is not initialized the span is not reset and keeps growing, so the refresh
		// runs on the first frame after initialization.
		if (1.0f <= this.m_TimeSpan)
		{
			if (Player.initialized)
			{
				this.m_TimeSpan = 0.0f;
				// A level of zero or below is shown as 1, and the exp-table lookups below also use
				// that level.
				int level = (Player.user.level <= 0) ? 1 : Player.user.level;
				int vel   = (Player.user == null || Player.user.vel <= 0) ? 0 : Player.user.vel;
				int zec   = Player.user.zec;
				int respect_point = Player.user.respect_point;

				if (this._Rank != null)
				{
					this._Rank.text = level.ToString();
				}

				if (this._Stone != null)
				{
					this._Stone.text = vel.ToString();
				}

				if (this._Coin != null)
				{
					this._Coin.text = zec.ToString();
				}

				if (this._RespectPoint != null)
				{
					this._RespectPoint.text = respect_point.ToString();
				}

				if (this._UserRankBar != null)
				{
					// The bar shows progress within the current level. For example, a threshold of
					// 100 for this level, 250 for the next and exp 160 give 60 / 150 = 0.4. A
					// non-positive denominator shows an empty bar.
					float numerator = Player.user.exp - MstUserLevelExp.instance.Search(level).exp;
					float denominator = MstUserLevelExp.instance.Search(level + 1).exp - MstUserLevelExp.instance.Search(level).exp;
					this._UserRankBar.fillAmount = (denominator <= 0.0f) ? 0.0f : (numerator / denominator);
				}

				if (null != this._ButtonPresentBox)
				{
					this._ButtonPresentBox.SetActive(Player.present_count > 0);

					if (null != this._PresentBoxLabel)
					{
						// Counts above 99 are shown as "99", so 150 displays as 99.
						this._PresentBoxLabel.text = Player.present_count <= 99 ? Player.present_count.ToString() : "99"; 
					}
				}

				if (null != this._CautionAcceptPending)
				{
					this._CautionAcceptPending.SetActive( PlayerManager.IsFriendAcceptPending() );
				}
			}
		}
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		this.BaseControlUpdate();
	}

	#region SERIALIZE

	[SerializeField] private UILabel   _Rank;           // ランク値.
	[SerializeField] private UISprite  _UserRankBar;    // ランクバー.
	[SerializeField] private UILabel   _Stone;          // 石.
	[SerializeField] private UILabel   _Coin;           // コイン.
	[SerializeField] private UILabel   _RespectPoint;   // リスペクトポイント.
	[SerializeField] private GameObject _ButtonPresentBox;  // プレゼントボックスボタン.
	[SerializeField] private UILabel    _PresentBoxLabel;   // プレゼントボックスラベル.
	[SerializeField] private GameObject _CautionAcceptPending;   // フレンド承認待ち表示.

	#endregion // SERIALIZE

	#region MEMBER

	private float m_TimeSpan;
	private float m_Now = -1.0f;

	#endregion // MEMBER
}
