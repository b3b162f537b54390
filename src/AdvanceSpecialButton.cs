/*
 * Banner for one special quest world, showing its name, a live countdown to its end and a sign
 * image from the matching special mission. Init fills the title and countdown and applies the
 * stage 10020 lock mask. Only when unlocked does it look up the world's special mission, which
 * decides the banner image and which child the button tweens. Update refreshes the countdown about
 * once per second of real time. A tap fetches quest info for the world; on success it focuses the
 * world in MenuGameData.SpecialWorlds and calls the stored method on MyRoomTop.
 */
using System;
using UnityEngine;

/// <summary>
/// 特別クエスト
/// </summary>
public class AdvanceSpecialButton : MonoBehaviour
{
    private MyRoomTop m_MyRoomTop;
    private string m_Method;

	[SerializeField, AttachedUnity]
	private UILabel m_Title;

	[SerializeField, AttachedUnity]
	private UILabel m_Limit;

	[SerializeField] GameObject _MaskFilter;

	[SerializeField, AttachedUnity]
	private UITexture m_Texture;

	[SerializeField, AttachedUnity]
	private SwitchUI m_SwitchUI;

	[SerializeField, AttachedUnity]
	private UIButton m_Button;

	[SerializeField, AttachedUnity]
	private UISprite m_TweenTarget_Sprite;

	[SerializeField, AttachedUnity]
	private UITexture m_TweenTarget_Texture;

	private MstWorld.Param m_mstWorld;
	private bool m_Open;

	public MstWorld.Param GetMstWorld() { return this.m_mstWorld; }

	public void SetLockMask(bool isLock)
	{
		_MaskFilter.SetActive(isLock);
	}


    public void Init(MstWorld.Param mstWorld, MyRoomTop myRoomTop, string method)
    {
        this.m_MyRoomTop = myRoomTop;
        this.m_Method = method;
		this.m_mstWorld = mstWorld;

		this.m_Title.text = this.m_mstWorld.name;

		DateTimeOffset now = System.DateTimeOffset.UtcNow;
	   // ServerTimeSpan's result is negated, so a positive span is the time left before endAt. The
	   // label then reads "あと" plus the formatted time, otherwise it is cleared.
	   double span = -PlayerUtils.ServerTimeSpan(this.m_mstWorld.endAt, now);
	   string timeText = Util.TimeToRemainingTime(span);
	   if( 0.0 < span ) {
			this.m_Limit.text = "あと" + timeText;
	   }
	   else {
			this.m_Limit.text = string.Empty;
	   }

	   if( PlayerManager.IsStageCleared(10020) == true || Player.offline ) {
		SetLockMask(false);
		}
		else {
			// A locked banner returns here with its title and countdown set, but with no mission
			// lookup, tween change or image load.
			SetLockMask(true);
			return;
		}
	   
	   
        // Without the special mission master, the banner keeps its current tween target and switch
        // state.
        if(MstSpecialMission.instance == null) {
		  return;
	   }

		MstSpecialMission.Param spMission = null;
		// The first mission whose mstWorldId matches this world is used.
		foreach(var m in MstSpecialMission.instance.list) {
			if(m.mstWorldId == mstWorld.id) {
				spMission = m;
				break;
			}
		}

		if(spMission == null) {
			// With no mission, the button tweens the sprite and SwitchUI is switched off, and no
			// image is loaded.
			this.m_Button.tweenTarget = this.m_TweenTarget_Sprite.gameObject;
			m_SwitchUI.SwitchChange(false);
			return;
		}

		string path = "";
		if (this.m_Open == true)
		{
			path = spMission.openSignUrl;
		}
		else
		{
			path = spMission.closedSignUrl;
		}

		Debug.Log("Path=" + path);

		if (string.IsNullOrEmpty(path))
		{
			m_SwitchUI.SwitchChange(false);
			return;
		}

		// SwitchUI and the tween target switch to the texture before the download finishes.
		// Exceptions in the callback are only logged.
		m_SwitchUI.SwitchChange(true);
		this.m_Button.tweenTarget = this.m_TweenTarget_Texture.gameObject;

		path = path.Replace("[StreamingAssets]", Application.streamingAssetsPath);
		if (path.StartsWith("file://") &&
			0 < path.IndexOf("jar:file://"))
		{
			path = path.Substring("file://".Length);
		}
		if(JsonRpc.instance != null) {
            JsonRpc.instance.DownloadSignleFile(path,
                (www) =>
                {
                    // テクスチャ貼り付け
                    try
                    {
                        Texture2D tex = www.texture;
                       tex.Compress(true);
                       this.m_Texture.mainTexture = tex;
                    }
                    catch (System.Exception exception)
                    {
                        Debug.Log(exception.ToString());
                    }
                });
            }
	}

    public void OnButtonClick()
    {
        int banner_index = MenuGameData.GetInstance().SearchSpecialWorld(this.m_mstWorld.id);
		// A world missing from SpecialWorlds makes the tap do nothing.
		if(0 <= banner_index)
		{
			WaitingAnimation.instance.SetConnecting(true);

			Player.GetQuestInfo(this.m_mstWorld.worldType, this.m_mstWorld.id,
				(res) =>
				{
					WaitingAnimation.instance.SetConnecting(false);

					// SelectEvent is reset to 0 because this selection is a special world rather
					// than an event.
					MenuGameData.GetInstance().SelectEvent = 0;
					MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().SpecialWorlds[banner_index];
					this.m_MyRoomTop.SendMessage(this.m_Method, SendMessageOptions.DontRequireReceiver);
				},
				(error) =>
				{
					// On error only the connecting indicator is hidden; focus and navigation are
					// skipped.
					WaitingAnimation.instance.SetConnecting(false);
				});
		}
	}
	
	/// <summary>
	/// m_Now starts at -1, so the first frame's delta is at least 1 second and the countdown
	/// refreshes at once. Max(0, …) keeps the accumulator from going backwards.
	/// </summary>
	private float m_Now = -1.0f;
	private float m_TimeSpan;
	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		this.m_TimeSpan += Mathf.Max(0f, now - this.m_Now);
		this.m_Now = now;

		// Example: at 60 fps, about 60 frames add up to 1 second, and then the accumulator resets
		// to 0 and the label is recomputed. Nothing refreshes until Init has set m_mstWorld.
		if (1f <= this.m_TimeSpan &&
			m_mstWorld != null)
		{
			this.m_TimeSpan = 0f;
			System.DateTimeOffset utcNow = System.DateTimeOffset.UtcNow;
			double span = -PlayerUtils.ServerTimeSpan(this.m_mstWorld.endAt, utcNow);
			string timeText = Util.TimeToRemainingTime(span);
			if (0.0 < span)
			{
				this.m_Limit.text = "あと" + timeText;
			}
			else
			{
				this.m_Limit.text = string.Empty;
			}
		}
	}

}
