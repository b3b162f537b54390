/*
 * Caches animation clips by id, loads missing ones in the background and calls back when they are
 * ready. LoadAnimClip either calls the callback at once for a loaded entry or adds it to the
 * entry's waiting list; for a new id it also creates the entry and queues the id. Up to four
 * Queueing coroutines drain that shared queue, fill each entry's data and flush its waiting list.
 * Update evicts loaded entries that have had no live handles for more than 60 frames, and Awake
 * keeps a single instance alive across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class AnimClipManager : MonoBehaviour
{
	static AnimClipManager _Instance;

    /// <summary>
    /// Kept sorted by id: every insert goes to the complement index that BinarySearch returns.
    /// </summary>
    List<AnimClipData> m_AnimClipCache = new List<AnimClipData>();
    Queue<int> m_Queue = new Queue<int>();
    int m_Queueing;
    
	void Awake()
	{
		// 自分のInstanceが設定されていない場合は自分をセット
		if (GetInstanceBeforeStart() != this)
		{
			// 重複防止用にこのオブジェクト自体のゲームオブジェクト名を変更しておく
			gameObject.name = gameObject.name + "_destroy";
			// 自身を破棄して、以後の処理を抜ける
			Destroy(gameObject);
            return;
		}
        
	}
    
	public static AnimClipManager GetInstance()
	{
		return _Instance;
	}

	public AnimClipManager GetInstanceBeforeStart()
	{
		// Instance変数にこのインスタンスが設定されていない場合は自分をセットする
		if (_Instance == null)
		{
			_Instance = this;
            DontDestroyOnLoad(gameObject);
		}
		return _Instance; // このInstanceを返す
	}

    public void DelegateUnlink(AnimClipData.OnLoadAnimClip onLoad)
    {
        // Removes the callback from every entry's waiting list, so across calls a callback waits
        // on at most one id, the latest one requested.
        for (int id = 0; id < m_AnimClipCache.Count; id++)
        {
            var cache = m_AnimClipCache[id];
            cache.waitinglist.Remove(onLoad);
        }
    }

    /// <summary>
    /// Loads queued ids one by one and hands each clip to the callbacks waiting for it.
    /// </summary>
    IEnumerator Queueing()
    {
        m_Queueing++;
        try
        {
            while (m_Queue.Count > 0)
            {
                int animation_id = m_Queue.Dequeue();
                AssetBundleAnimationClip clip = null;
                // The callback leaves clip null when the loaded object is missing or lacks the
                // component.
                yield return AssetBundleController.instance.LoadAsset(ResourceNames.AnimationClip(animation_id), false, o =>
                {
                    GameObject go = o as GameObject;
                    clip = (go == null) ? null : go.GetComponent<AssetBundleAnimationClip>();
                    return null;
                });

                // Searched again after the load, since other entries may have come or gone; one
                // still loading is never evicted.
                int index = m_AnimClipCache.BinarySearch(AnimClipData.SearchThunk(animation_id));
                var cache = m_AnimClipCache[index];
                cache.data = clip;
                // Iterates a copy because a callback may call LoadAnimClip, which edits waiting
                // lists. Each callback gets its own handle, so count rises once per callback.
                foreach (var onLoad in cache.waitinglist.ToArray())
                {
                    try
                    {
                        onLoad.Invoke(new AnimClipDataRef(cache));
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                cache.waitinglist.Clear();
            }
        }
        finally
        {
            m_Queueing--;
        }
    }

    void Load(int animation_id)
    {
        m_Queue.Enqueue(animation_id);
        // StartCoroutine runs Queueing to its first yield at once, so m_Queueing is already raised
        // for the next call. At most four loaders run at a time, and ids beyond that wait in the
        // queue for a running loader.
        if (m_Queueing < 4)
        {
            StartCoroutine(Queueing());
        }
    }

    /// <summary>
    /// Returns true only when the callback ran synchronously with a loaded clip. False means it
    /// will run later from Queueing.
    /// </summary>
    public bool LoadAnimClip(int animation_id, AnimClipData.OnLoadAnimClip onLoad)
	{
        // 先に全て削除しておく（処理中のが大量になるときがある）
        DelegateUnlink(onLoad);

        int index = m_AnimClipCache.BinarySearch(AnimClipData.SearchThunk(animation_id));

        if (0 <= index)
		{
            var cache = m_AnimClipCache[index];
            if (cache.data != null)
            {
                // 既にロード済みなら即座にデリゲートを呼び出す。
                try
                {
                    onLoad.Invoke(new AnimClipDataRef(cache));
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
                return true;
            }

            cache.waitinglist.Add(onLoad);
            return false;
        }

        var aCache = new AnimClipData();
        aCache.id = animation_id;
        aCache.count = 0;
        aCache.data = null;
        aCache.waitinglist.Add(onLoad);
        // When the id is missing, BinarySearch returns the complement of the insertion point, e.g.
        // -3 for slot 2, so inserting at ~index keeps the list sorted.
        m_AnimClipCache.Insert(~index, aCache);

        Load(animation_id);
        return false;
	}

    void Update()
    {
        for (int index = m_AnimClipCache.Count - 1; 0 <= index; index--)
        {
            var cache = m_AnimClipCache[index];

            // del_wait counts the consecutive frames a loaded entry has had no handles. Any handle
            // or a pending load resets it, so the 61st idle frame evicts the entry.
            if (cache.count <= 0)
            {
                if (cache.data != null)
                {
                    cache.del_wait++;
                }
                else
                {
                    cache.del_wait = 0;
                }
            }
            else
            {
                cache.del_wait = 0;
            }

            if (60 < cache.del_wait)
            {
                m_AnimClipCache.RemoveAt(index);
            }
        }
    }

    public static void DestroyManager()
    {
        if (GetInstance() != null)
        {
            GameObject.Destroy(GetInstance().gameObject);
            _Instance = null;
        }
    }
}
