/*
 * Holds a cached clip entry keyed by id and a handle that counts its users: creating a handle
 * raises count, and only the handle's finalizer, run by the garbage collector, lowers it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimClipData : System.IComparable<AnimClipData>
{
    public int id;
    public int count;
    public AssetBundleAnimationClip data;
    public int del_wait;

    public List<OnLoadAnimClip> waitinglist = new List<OnLoadAnimClip>();

	public int CompareTo(AnimClipData other)
	{
		// Orders entries by id so the cache can be binary-searched.
		return this.id - other.id;
	}

	// BinarySearchで使う検索オブジェクト.
	public static AnimClipData gSearchThunk = new AnimClipData();

	/// <summary>
	/// Reuses one static key object, rewritten on each call, so a lookup allocates nothing.
	/// </summary>
	public static AnimClipData SearchThunk(int _id)
	{
		gSearchThunk.id = _id;
		return gSearchThunk;
	}

    public delegate void OnLoadAnimClip(AnimClipDataRef clipdata);
}

public class AnimClipDataRef
{
    private AnimClipData m_Data;

    public AnimClipDataRef(AnimClipData data)
    {
        m_Data = data;
        m_Data.count++;
    }

    ~AnimClipDataRef()
    {
        m_Data.count--;
    }

    public AssetBundleAnimationClip Data
    {
        get { return m_Data.data; }
    }
}
