/*
 * Shows one gacha row with up to two buttons, left and right, that share one banner, gauge, name
 * label, cost label and pair of URLs. The caller first calls SetBaseParameter for the receiver,
 * group and banner, then fills one or both sides with SetLeftParameter or SetRightParameter. Both
 * sides write the shared labels and URLs, so the side set last decides what they show. Clicks
 * reach the receiver by SendMessage with this element as the argument, so the receiver can read
 * GroupID, the sides and the URLs from it.
 */
using UnityEngine;
using System;

public class GachaListElement : MonoBehaviour {

	[SerializeField] private GachaElementButton _LeftButton;
	[SerializeField] private GachaElementButton _RightButton;
	[SerializeField] private UITexture _Texture;
	[SerializeField] private UISprite _Slider1;
	[SerializeField] private UISprite _Slider2;
	[SerializeField] private GameObject _Gauge;
	[SerializeField] private UILabel _GachaName;
	[SerializeField] private GachaElementPointLabel _Point;
	[SerializeField] private float _Height = 0f;

	private Gachalist _LeftParam = null;
	private Gachalist _RightParam = null;

	private GameObject _MessageReceiver = null;
	private int _GroupID;
	private string _DetailUrl;
	private string _RateUrl;

	public float Height {
		get {
			return _Height;
		}
	}

	public int GroupID {
		get {
			return _GroupID;
		}
	}

	public string DetailUrl {
		get {
			return _DetailUrl;
		}
	}

	public string RateUrl {
		get {
			return _RateUrl;
		}
	}

	public GachaElementButton RightButton {
		get {
			return _RightButton;
		}
	}

	public Gachalist LeftParam {
		get {
			return _LeftParam;
		}
	}

	public Gachalist RightParam {
		get {
			return _RightParam;
		}
	}

	/// <summary>
	/// A side counts as set only when its Gachalist exists and has a positive id; a non-null entry
	/// with id 0 or below does not count.
	/// </summary>
	public bool IsLeftParamSet {
		get {
			return _LeftParam != null && _LeftParam.id > 0;
		}
	}

	public bool IsRightParamSet {
		get {
			return _RightParam != null && _RightParam.id > 0;
		}
	}

	/// <summary>
	/// Clears only the stored sides; buttons, labels, URLs and the banner texture keep their values
	/// until the next Set call.
	/// </summary>
	public void ResetParameter() {
		_LeftParam = null;
		_RightParam = null;
	}

	public void SetBaseParameter(GameObject messageReceiver, int groupID, string texturePath, bool gaugeOn) {
		_MessageReceiver = messageReceiver;
		_GroupID = groupID;


		//ゲージ
		if(_Gauge != null) {
			_Gauge.SetActive(gaugeOn);
		}


		//バナー
		texturePath = texturePath.Replace("[StreamingAssets]", Application.streamingAssetsPath);
		if(texturePath.StartsWith("file://") && 0 < texturePath.IndexOf("jar:file://")) {
			texturePath = texturePath.Substring(7);
		}
		
		// A path with no scheme is loaded from Resources under Banner/, and anything else is
		// downloaded. Either way the texture is assigned only if none is set yet, so the first
		// banner loaded stays.
		if (texturePath.IndexOf("://") < 0) {
			try {
				if (_Texture.mainTexture == null) {
					_Texture.mainTexture = Resources.Load("Banner/"+texturePath) as Texture;
				}
			} catch(Exception e) {
				Debug.Log(e.ToString());
			}
		} else {
			JsonRpc.instance.DownloadSignleFile(texturePath, delegate(WWW www) {
				try {
					if (_Texture.mainTexture == null) {
						_Texture.mainTexture = www.texture;
					}
				}catch(Exception e) {
					Debug.Log(e.ToString());
				}
			}, null);
		}
	}

	private void SetInternalParameters(Gachalist gachaInfo) {
		//ゲージ
		var gauge_now = gachaInfo.gauge_now;
		// A maximum of zero or less becomes 1 to avoid dividing by zero; for example, now 3 and
		// max 10 give a fill of 0.3.
		float gauge_max = gachaInfo.gauge_max > 0 ? gachaInfo.gauge_max : 1f;
		if(_Slider1 != null) {
			_Slider1.fillAmount = gauge_now / gauge_max;
		}
		if(_Slider2 != null) {
			_Slider2.fillAmount = gauge_now / gauge_max;
		}

		//ガチャ名
		if (_GachaName != null) {
			_GachaName.text = gachaInfo.name;
		}

		//URL
		if(gachaInfo.detail_url != string.Empty){
			_DetailUrl = gachaInfo.detail_url;
		}
		if(gachaInfo.rate_url != null){_RateUrl = gachaInfo.rate_url;}

		//費用
		_Point.Initialize(gachaInfo);
	}

	/// <summary>
	/// The right button is hidden only if no right side is stored yet, so calling this after
	/// SetRightParameter keeps both buttons visible.
	/// </summary>
	public void SetLeftParameter(Gachalist gachaInfo) {
		//　リセット
		if(_RightParam == null){_RightButton.gameObject.SetActive(false);}

		_LeftButton.gameObject.SetActive(true);
		_LeftButton.transform.localPosition = Vector3.zero;
		_LeftParam = gachaInfo;
		_LeftButton.Initialize(gachaInfo);
		SetInternalParameters(gachaInfo);
		gameObject.SetActive(true);
	}

	public void SetRightParameter(Gachalist gachaInfo) {
		//　リセット
		if(_LeftParam == null){_LeftButton.gameObject.SetActive(false);}

		_RightButton.gameObject.SetActive(true);

		//左ボタンの有無に合わせて位置を調整
		if(IsLeftParamSet) {
			_LeftButton.transform.localPosition = new Vector3(-150f, 0f, 0f);
		} else {
			_RightButton.transform.localPosition = Vector3.zero;
		}
		_RightParam = gachaInfo;
		_RightButton.Initialize(gachaInfo);
		SetInternalParameters(gachaInfo);
		gameObject.SetActive(true);
	}
	
	public void SetGaugeParameter(float gauge_now, float gauge_max) {
		gauge_max = gauge_max > 0 ? gauge_max : 1;
		if (_Slider1 != null) {
			_Slider1.fillAmount = gauge_now / gauge_max;
		}
		if (_Slider2 != null) {
			_Slider2.fillAmount = gauge_now / gauge_max;
		}
	}


	//ボタンイベント用
	public void OnLeftButtonDown() {
		if (_MessageReceiver != null) {
			_MessageReceiver.SendMessage("OnLeftGachaButtonDown", this);
		}
	}

	public void OnRightButtonDown() {
		if (_MessageReceiver != null) {
			_MessageReceiver.SendMessage("OnRightGachaButtonDown", this);
		}
	}

	public void OnInformationButtonDown() {
		if (_MessageReceiver != null) {
			_MessageReceiver.SendMessage("OnGachaInformationButtonDown", this);
		}
	}

}
