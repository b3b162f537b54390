/*
 * Serialized tutorial data that a caller looks up by Record name and then walks Item by Item;
 * every Item field is a raw string, and cache is the only place parsed state is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアルの台本アセット。トリガー名ごとの Record に、条件つきの Item が順に並ぶ
/// </summary>
public class LcMstTutorial : ScriptableObject
{
	[Serializable]
	public class Item
	{
		public string function;
		public string condition;
		public string param1;
		public string param2;
		public string param3;
		public string param4;
		public string param5;
		public string callbackTarget;
		public string callbackMethod;
		public string callbackParam;

		/// <summary>解析済みの condition（TutorialController が ActionCommand[] を入れる）</summary>
		[NonSerialized] public object cache;
	}

	[Serializable]
	public class Record
	{
		public string name;
		public List<Item> items = new List<Item>();
	}

	public List<Record> list = new List<Record>();

	/// <summary>名前の一致する最初の Record。なければ null</summary>
	public Record SearchByName(string name)
	{
		// Scans in list order, so when names repeat only the first Record can be reached; a null
		// name matches a Record whose name is also null.
		return list.Find(r => r.name == name);
	}
}
