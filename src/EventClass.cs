/*
 * Holds event battle state as plain public fields, and event reward points and lists set through
 * Initialize. The reward lists start empty, and their getters return the list objects themselves,
 * so callers can still change the contents.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventBattleInfo
{
	public int EventPoint;
	public int EventActivePoint;
	public int MaxEventActivePoint;
	public int KeepWin;
	public int EventActivePointRecoverInterval;
	public string LastEventActivePointAt;
	public string EndAt;
}

public class EventRewardData
{
	private int _IndividualEventPoint;
	private int _OverallEventPoint;
	private List<EventRewardList> _IndividualList = new List<EventRewardList>();
	private List<EventRewardList> _OverallList = new List<EventRewardList>();

	public int IndividualEventPoint { get { return _IndividualEventPoint; } }
	public int OverallEventPoint { get { return _OverallEventPoint; } }
	public List<EventRewardList> IndividualList { get { return _IndividualList; } }
	public List<EventRewardList> OverallList { get { return _OverallList; } }

	public void Initialize(int individualPoint, int overallPoint, EventRewardList[] individuals, EventRewardList[] overalls)
	{
		_IndividualEventPoint = individualPoint;
		_OverallEventPoint = overallPoint;
		// A null or empty array leaves the current list as it is instead of clearing it, so a
		// later call with empty input keeps the earlier entries.
		if ( individuals != null && individuals.Length > 0 ) _IndividualList = new List<EventRewardList>(individuals);
		if (overalls != null && overalls.Length > 0) _OverallList = new List<EventRewardList>(overalls);
	}
}
