using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;                      // stream操作に必要
using System.Globalization;           // DateTimeOffsetで日付操作するのに必要

/// <summary>
/// 掲示板１スレッドのデータ
/// </summary>
public class BbsListData
{
	/// <summary>
	/// データの一覧表示
	/// </summary>
	public List<Bbs> list = new List<Bbs>();
	/// <summary>
	/// データの作成時間
	/// </summary>
	public string request_time = string.Empty;
	/// <summary>
	/// データの最大格納表示数
	/// </summary>
	public int    max_count= 3;
	public BbsListData(){}
	/// <summary>
	/// BbsListData
	/// </summary>
	/// <param name="bbsData">Bbs data.</param>
	public BbsListData ( BbsData bbsData )
	{
		request_time = bbsData.request_time;
		max_count	 = bbsData.max_list;

		list.Clear ();
		foreach ( Bbs data in bbsData.list )
		{
			list.Add ( data );
		}
	}
	/// <summary>
	/// listに登録されているデータ数
	/// </summary>
	/// <value>The count.</value>
	public int Count { get { return list.Count; } }
	/// <summary>
	/// データを先頭に追加し、最大表示数を超えた分を取り除く
	/// </summary>
	/// <param name="addData">Data.</param>
	public void AddToTheLimit  ( BbsData addData )
	{
		request_time = addData.request_time;
		// The server's max_list replaces the limit on every call, so a smaller value trims older
		// entries already held.
		max_count	 = addData.max_list;

		// データが逆になるので、切り替える
		List<Bbs> reverse = new List<Bbs>(addData.list);
		reverse.Reverse ();
		// Inserting each item at index 0 in reversed order leaves the new batch at the front in
		// its original order, e.g. new [a,b] onto [x] gives [a,b,x].
		foreach ( Bbs data in reverse )
		{
			// 先頭に追加する
			list.Insert ( 0, data);
		}
		// 最大表示数以上に登録がされているか？
		if ( list.Count > max_count)
		{
			// 超過した分を、取り除く
			int removeCount = list.Count - max_count;
			// Removal is from the tail, so the oldest entries are dropped; with max_count 3 and 5
			// items, the last 2 go.
			list.RemoveRange ( list.Count - removeCount, removeCount );
		}
	}

}
