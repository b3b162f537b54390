/*
 * Mission reward master asset. OnEnable publishes the loaded asset as the static instance, and
 * Search binary-searches the list by id, returning null when no entry matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ミッション報酬マスタ

public class MstMissionReward : ScriptableObject
{
	public static MstMissionReward instance {get;private set;}
	
	public List<Param> list = new List<Param>();

	[Serializable]
	public class Param : IComparable<Param>
	{
		public int		id;			//id
		public int 		groupId;		//報酬グループID
		public int 		rate;		//確率
		public RewardType 	type;		//報酬の種類
		public int		targetId;	//報酬のID
		public int 		amount;		//報酬の数
		
		/// <summary>
		/// One shared Param is reused as the search key, and every call overwrites its id.
		/// </summary>
		public static Param gSearchThunk = new Param();
		public int CompareTo(Param other)
		{
			// Ordering is by ascending id, and BinarySearch relies on the list already being
			// sorted that way.
			return(this.id - other.id);
		}
		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return(gSearchThunk);
		}
	}

    public Param Search(int id)
    {   
        int i = list.BinarySearch(Param.SearchThunk(id));
        return(i < 0 ? null : list[i]);
    }

	void OnEnable ()
	{
		instance = this;
	}
}
