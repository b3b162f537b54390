using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class IconData : IComparable<IconData>
{
	public delegate void OnLoadIcon(IconDataRef icondata);
	public string iconname;
	public enum ICONTYPE{
		ICON = 0,
		CARD,
		FULL,
	};
	public ICONTYPE icontype;

	public int count = 0;

	public UIIconData data;
	public IconDataImpl cache;

	public int del_wait=0;
	public List<OnLoadIcon> waitinglist = new List<OnLoadIcon>();

	public int CompareTo(IconData other) { return iconname.CompareTo(other.iconname); }
	public static IconData gSearchThunk = new IconData();
	public static IconData SearchThunk(string _iconname)
	{
		gSearchThunk.iconname = _iconname;
		return gSearchThunk;
	}
}

public class IconDataRef
{
	private IconData m_Data;
	
	public IconDataRef(IconData data) { 
		m_Data = data;
		m_Data.count++;
	}

	public IconDataImpl Data {
		get {
			return m_Data.cache;
		}
	}
	~IconDataRef() {
		m_Data.count--;
	}
}

public class IconManager : MonoBehaviour
{
	static IconManager _Instance = null;

	public UIIconData m_EmptyUnitIcon;
	public UIIconData m_EmptyEquipIcon;
	public UIIconData m_EmptyCard;
	
	List<IconData> m_IconCache = new List<IconData>();
	
	class DownloadTicket {
		public string iconname;
		public string iconLayer;
		public string icondir;
	}
	Queue<DownloadTicket> m_Queue = new Queue<DownloadTicket>();
	int m_Queueing = 0;

	void Awake()
	{
		if (GetInstanceBeforeStart() != this) {
			gameObject.name += "_destroy";
			GameObject.Destroy(gameObject);
		}
	}
	public static IconManager GetInstance() {
		return _Instance;
	}
	public IconManager GetInstanceBeforeStart() {
		if (_Instance == null) {
			_Instance = this;
			GameObject.DontDestroyOnLoad (this.gameObject);
		}
		return _Instance;
	}
	public int QueueingCount { 
		get {
			return m_Queueing;
		}
	}

	public void DelegateUnlink(IconData.OnLoadIcon onLoad)
	{
		for (int i = 0; i < m_IconCache.Count; i++) {
			IconData data = m_IconCache[i];
			data.waitinglist.Remove(onLoad);
		}
	}

	IEnumerator Queueing()
	{
		m_Queueing++;

		try {
			while (m_Queue.Count > 0) {
				DownloadTicket ticket = m_Queue.Dequeue();
				string icondir = ticket.icondir;
				string iconname = ticket.iconname;
				string iconLayer = ticket.iconLayer;
#if true
				if (ResourceManager.IsenableBundleManager()) {
					// デフォルトのロード先を変更
					BundleLoader.SetGameObject(icondir);
					// ロード
					IconSprite iconsprite = null;
					if (string.IsNullOrEmpty(iconLayer)) {
						iconsprite = ResourceManager.LoadIconSprite(icondir, iconname);
					} else {
						iconsprite = ResourceManager.LoadIconSprite(icondir, iconname, iconLayer);
					}
					if (iconsprite != null) {
						iconsprite.Name = iconname;
						IconData data = CachedIcon(iconname, iconLayer);
						if ((data.cache as IconDataImplBundle) == null) {
							if (data.cache != null)
								data.cache.Release();
							data.cache = null;
							data.cache = new IconDataImplBundle();
						}
						(data.cache as IconDataImplBundle).SetIconSprite(iconsprite);
						data.data = gameObject.AddComponent<UIIconData>();
						data.data.IconData = data.cache;
						foreach (IconData.OnLoadIcon onLoad in data.waitinglist) {
							try {
								// デリゲートの呼び出し
								onLoad(new IconDataRef(data));
							} catch (Exception e) {
								Debug.LogException(e);
							}
						}
						data.waitinglist.Clear();
					}
					// 次のフレームまで待つ
					yield return null;
					continue;
				}
#endif
				if (icondir.EndsWith(ResourceText.PathSeparator) == false) {
					icondir = icondir + ResourceText.PathSeparator;
				}
				string s;
				if(string.IsNullOrEmpty(iconLayer)){
					s = icondir + iconname;
				}else{
					s = icondir + iconname + "_" + iconLayer;
				}
				
				// リソースのロード
				UnityEngine.Object o = Resources.Load(s);
				if (o == null) {
					// ロード失敗
					// デフォルトのロード先を変更
					BundleLoader.SetGameObject(icondir);
					// ロード
					IconSprite iconsprite = null;
					if (string.IsNullOrEmpty(iconLayer)) {
						iconsprite = ResourceManager.LoadIconSprite(icondir, iconname);
					} else {
						iconsprite = ResourceManager.LoadIconSprite(icondir, iconname, iconLayer);
					}
					if (iconsprite != null) {
						iconsprite.Name = iconname;
						IconData data = CachedIcon(iconname, iconLayer);
						if ((data.cache as IconDataImplBundle) == null) {
							if (data.cache != null)
								data.cache.Release();
							data.cache = null;
							data.cache = new IconDataImplBundle();
						}
						(data.cache as IconDataImplBundle).SetIconSprite(iconsprite);
						data.data = gameObject.AddComponent<UIIconData>();
						data.data.IconData = data.cache;
						foreach (IconData.OnLoadIcon onLoad in data.waitinglist) {
							try {
								// デリゲートの呼び出し
								onLoad (new IconDataRef (data));
							} catch (Exception e) {
								Debug.LogException (e);
							}
						}
						data.waitinglist.Clear ();
					}
				}
				GameObject go = o as GameObject;
				if (go != null) {
					PrefabData data = go.GetComponent<PrefabData>();
					if (data != null) {
						UIIconData uiicondata = UIIconData.FromPrefabData(data);
						IconData icon = CachedIcon(iconname, iconLayer);
						if (icon.data == null) {
							icon.data = gameObject.AddComponent<UIIconData>();
							icon.cache = icon.data.IconData;
						}
						UIIconData iconData = icon.data;
						if (iconData != null)
							iconData.OnLoadIconReload(uiicondata);
						foreach (IconData.OnLoadIcon onLoad in icon.waitinglist) {
							try {
								if (iconData != null)
									onLoad (new IconDataRef (icon));
							} catch (Exception e) {
								Debug.LogException (e);
							}
						}
						icon.waitinglist.Clear ();
					}
				}
				// 次のフレームまで待つ
				yield return null;
			}
		} finally {
			m_Queueing--;
		}
	}
	void Load(string iconname, string iconLayer, string icondir)
	{
		DownloadTicket ticket = new DownloadTicket();
		ticket.iconname = iconname;
		ticket.iconLayer = iconLayer;
		ticket.icondir = icondir;
		m_Queue.Enqueue(ticket);
		if (m_Queueing < 4) {
			StartCoroutine(Queueing());
		}
	}

	// The cache's entry for a loaded icon, or the search thunk when the entry has left the cache.
	IconData CachedIcon(string iconname, string iconLayer)
	{
		IconData thunk = IconData.SearchThunk(iconname + "/" + iconLayer);
		int findindex = m_IconCache.BinarySearch(thunk);
		return 0 <= findindex ? m_IconCache[findindex] : thunk;
	}

	public bool LoadIcon(string iconname, string iconLayer, IconData.OnLoadIcon onLoad)
	{
		DelegateUnlink(onLoad);

		int findindex = m_IconCache.BinarySearch(IconData.SearchThunk(iconname + "/" + iconLayer));
		if (0 <= findindex)
		{
			IconData found = m_IconCache[findindex];
			if (found.data != null) {
				try {
					onLoad(new IconDataRef(found));
				} catch (Exception e){
					Debug.LogException(e);
				}
				return true;
			}
			found.waitinglist.Add(onLoad);
		} else {
			IconData data = new IconData();
			data.iconname = iconname + "/" + iconLayer;
			data.icontype = IconData.ICONTYPE.ICON;
			data.count = 0;
			data.data = null;
			data.waitinglist.Add(onLoad);
			m_IconCache.Insert(~findindex, data);
			Load(iconname, iconLayer, "UnitIcon/Icon/");
		}
		return false;
	}
	
	public bool LoadCard(string iconname, string iconLayer, IconData.OnLoadIcon onLoad)
	{
		DelegateUnlink(onLoad);

		int findindex = m_IconCache.BinarySearch(IconData.SearchThunk(iconname + "/" + iconLayer));
		if (0 <= findindex)
		{
			IconData found = m_IconCache[findindex];
			if (found.data != null) {
				try {
					
					onLoad(new IconDataRef(found));
				} catch (Exception e){
					Debug.LogException(e);
				}
				return true;
			}
			found.waitinglist.Add(onLoad);
		} else {
			IconData data = new IconData();
			data.iconname = iconname + "/" + iconLayer;
			data.icontype = IconData.ICONTYPE.CARD;
			data.count = 0;
			data.data = null;
			data.waitinglist.Add(onLoad);
			m_IconCache.Insert(~findindex, data);
			Load(iconname, iconLayer, "UnitIcon/Card/");
		}
		return false;
	}
	
	public bool LoadFull(string iconname, string iconLayer, IconData.OnLoadIcon onLoad)
	{
		DelegateUnlink(onLoad);
		
		int findindex = m_IconCache.BinarySearch(IconData.SearchThunk(iconname + "/" + iconLayer));
		if (0 <= findindex)
		{
			IconData found = m_IconCache[findindex];
			if (found.data != null) {
				try {
					onLoad(new IconDataRef(found));
				} catch (Exception e){
					Debug.LogException(e);
				}
				return true;
			}
			found.waitinglist.Add(onLoad);
		} else {
			IconData data = new IconData();
			data.iconname = iconname + "/" + iconLayer;
			data.icontype = IconData.ICONTYPE.FULL;
			data.count = 0;
			data.data = null;
			data.waitinglist.Add(onLoad);
			m_IconCache.Insert(~findindex, data);
			Load(iconname, iconLayer, "UnitIcon/Full/");
		}
		return false;
	}

	void Update()
	{
		for (int i = m_IconCache.Count - 1; 0 <= i; i--) {
			IconData data = m_IconCache[i];
			if (data.count <= 0 && data.data != null) {
				data.del_wait++;
			} else {
				data.del_wait = 0;
			}

			if (60 < data.del_wait) {
				if (data.data != null && data.data != m_EmptyUnitIcon && data.data != m_EmptyEquipIcon && data.data != m_EmptyCard) {
				}
				// 長期放置されたデータはキャッシュから削除する
				m_IconCache.RemoveAt(i);
			}
		}
	}
	
	public static void DestroyManager()
	{
		if (GetInstance() != null) {
			GameObject.Destroy( GetInstance().gameObject );
			_Instance = null;
		}
	}
}
