/*
 * Shows one product row in the shop list. Init stores the product, writes the caption as name,
 * coin quantity and summary, and hides the banner. BannerInit downloads the banner and shows it
 * once a texture is ready. OnOKClick passes this panel to its ShopDialog, which reads GetCode to
 * choose the item.
 */
using UnityEngine;
using System;
using LitJson;

public class ShopItemPanel : MonoBehaviour
{
	[SerializeField] UILabel m_Captioin;
	[SerializeField] GameObject m_SelectButton;

	[SerializeField] GameObject			_BannerParent;
	[SerializeField] UITexture m_Texture;


	ShopDialog		m_ShopDialog;

	string			m_code;
	string			m_name;
	string			m_summary;
	string			m_coinQuantity;

	public string	GetCode()	{ return m_code; }

	public void Init(ShopDialog _ShopDialog, string _code, string _name, string _summary, string _coinQuantity)
	{
		m_ShopDialog = _ShopDialog;
		m_code = _code;
		m_name = _name;
		m_summary = _summary;
		m_coinQuantity = _coinQuantity;
		m_Captioin.text = m_name + " " + m_coinQuantity + "\n" + m_summary;

		_BannerParent.SetActive(false);
	}

	//--------------------------------------------------------------------------
	public void BannerInit(string banner_url)
	{
		string url = banner_url;
		Debug.Log("BannerImageURL:" + url);
		// Replaces the placeholder with the streaming assets path.
		url = url.Replace("[StreamingAssets]", Application.streamingAssetsPath);
		if (url.StartsWith("file://")) {
			if (0 < url.IndexOf("jar:file://")) {
				url = url.Substring(7);
			}
		}
		// With no JsonRpc instance the banner stays hidden.
		if (JsonRpc.instance != null) {
			JsonRpc.instance.DownloadSignleFile(url, delegate(WWW www) {
				Texture2D t = null;
				// Any exception in the texture handling is logged, and the banner stays hidden.
				try {
					t = www.texture;
					t.Compress(true);
					m_Texture.width = t.width;
					m_Texture.height = t.height;
					m_Texture.mainTexture = t;
					_BannerParent.SetActive(true);
				} catch(Exception _e) {
					Debug.Log(_e.ToString());
				}
			}, null);
		}
	}

	//--------------------------------------------------------------------------
	public void OnOKClick()
	{
		m_ShopDialog.OnOKClick(this);
	}
	//--------------------------------------------------------------------------
}
