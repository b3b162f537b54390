/*
 * Helpers for unit stats, server timestamps and player profiles. LerpByLevel spreads a value
 * linearly over levels 1..maxLevel, and UnitLevelCorrelatedParameters feeds it unit master data.
 * The ServerTimeSpan overloads read server timestamps as fixed +09:00 times and return elapsed
 * seconds. DifferenceTimeString and DeadlineTimeString turn that span into Japanese "ago" and
 * "remaining" labels. The ConvertFriendToProfile overloads copy friend records field by field into
 * a new Profile.
 */
using UnityEngine;
using System;
using System.Globalization;

public static class PlayerUtils
{
	public const string ZeroTime = "0000-00-00 00:00:00";
	/// <summary>
	/// Returns min at level 1 and max at maxLevel, with integer division. For example, min 100, max
	/// 500, maxLevel 5 and level 3 give 400*2/4+100 = 300, and level 2 gives 400*1/4+100 = 200.
	/// Levels below 1 count as 1. Without levelClip the top is not capped, so level 7 extrapolates
	/// to 700.
	/// </summary>
	public static int LerpByLevel(int min, int max, int level, int maxLevel, bool levelClip)
	{
		if (levelClip)
		{
			level = Mathf.Max(1, Mathf.Min(level, maxLevel));
		}
		else
		{
			level = Mathf.Max(1, level);
		}

		// A single-level range has no slope, and returning here also keeps maxLevel - 1 from being
		// a zero divisor.
		if (maxLevel <= 1)
		{
			return min;
		}       
    	return (max - min) * (level - 1) / (maxLevel - 1) + min;
	}
	
	/// <summary>
	/// Looks up the unit, then the level table row for its rarity. The level is clipped against
	/// limitBreakLevel, not maxLevel, and HP is spread from unit.hp to unit.maxHp over
	/// 1..limitBreakLevel.
	/// </summary>
	public static void UnitLevelCorrelatedParameters(int mst_id, int level, bool levelClip, out int maxLevel, out int limitBreakLevel, out int maxHP, out int clipedLevel)
	{
		MstUnit.Param unit = MstUnit.instance.Search(mst_id);
		MstUnitLevel.Param unitLevel = MstUnitLevel.instance.Search(unit.rarity);

		// With no level row for the rarity, both limits fall back to 1, and LerpByLevel then
		// returns the base hp.
		maxLevel = unitLevel != null ? unitLevel.maxLevel : 1;
		limitBreakLevel = unitLevel != null ? unitLevel.limitBreak : 1;
		
		if (levelClip)
		{
			clipedLevel = Mathf.Max(1, Mathf.Min(level, limitBreakLevel));
		}
		else
		{
			clipedLevel = Mathf.Max(1, level);
		}
		
		// The unclipped level is passed on, but LerpByLevel applies the same clamp rule with the
		// same limit, so maxHP matches clipedLevel.
		maxHP = LerpByLevel(unit.hp, unit.maxHp, level, limitBreakLevel, levelClip);
	}
	/// <summary>
	// サーバー内で経過した時間を秒で求める
	/// </summary>
	/// <returns>The time span.</returns>
	/// <param name="from_time">From_time.</param>
	/// <param name="to_time">To_time.</param>
	public static double ServerTimeSpan( string from_time, DateTimeOffset to_time )
	{
		// An empty string or the all-zero placeholder counts as "no time" and yields a zero span
		// rather than a parse error.
		if(String.IsNullOrEmpty(from_time) || String.Compare(ZeroTime, from_time) == 0)
		{
			return 0;
		}

		// The strict format check runs first. If it fails, for example on a timestamp with
		// fractional seconds, it logs an error and the looser Parse is used instead.
		bool check = ServerTimeSpan_FormatCheck ( from_time+" +09:00", to_time, "yyyy-MM-dd HH:mm:ss zzz" );
		DateTimeOffset from;
		if ( check )
		{
			// ミリ秒を含まないフォーマット
			from = DateTimeOffset.ParseExact( from_time+" +09:00", "yyyy-MM-dd HH:mm:ss zzz",CultureInfo.InvariantCulture );
		}
		else
		{
			// ミリ秒を含むフォーマット
			from = DateTimeOffset.Parse( from_time+" +09:00" );
		}
		// The result is positive when from_time lies before to_time, so a future timestamp gives a
		// negative span.
		TimeSpan span = to_time.Subtract (  from );
		return span.TotalSeconds;
	}
	
	/// <summary>
	/// フォーマットがあっているかどうかを検査する
	/// </summary>
	/// <returns><c>true</c>, if time span_ format check was serveed, <c>false</c> otherwise.</returns>
	/// <param name="from_time">From_time.</param>
	/// <param name="to_time">To_time.</param>
	/// <param name="format">Format.</param>
	public static bool ServerTimeSpan_FormatCheck( string from_time, DateTimeOffset to_time, string format )
	{
		DateTimeOffset DTO;
		// InvariantCulture and an exact pattern make the check independent of the device locale.
		if(!DateTimeOffset.TryParseExact(from_time, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DTO))
		{
			Debug.LogError("指定のフォーマットと異なる形式です\nformat=" + format + "\ndate=" + from_time);
			return false;
		} 
		return true;
	}
	
	/// <summary>
	/// Uses the same empty-or-zero test that ServerTimeSpan uses to decide on a zero span.
	/// </summary>
	public static  bool IsNullOrEmptyDateTime(string dateTime)
	{
		return string.IsNullOrEmpty(dateTime) || (0 == string.Compare(ZeroTime, dateTime));
	}
	/// <summary>
	/// 指定された時間から、今までの経過秒数を求める
	/// </summary>
	/// <returns>The time span.</returns>
	/// <param name="time">Time.</param>
	public static double ServerTimeSpan( string time )
	{
		// UtcNow can be compared with the +09:00 server time because DateTimeOffset subtraction
		// works on absolute instants.
		return ServerTimeSpan( time, DateTimeOffset.UtcNow ); 
	}
	/// <summary>
	/// サーバー時刻からの経過時間を文字列に変換する
	/// </summary>
	/// <returns>The time string.</returns>
	/// <param name="from_time">From_time.</param>
	/// <param name="to_time">To_time.</param>
	public static string DifferenceTimeString( string from_time, DateTimeOffset to_time)
	{
		//「0分前」「59分前」「1時間前」「23時間前」「1日前」「99日前」
		// 経過秒数をいったん求める
		long time = (long)ServerTimeSpan(from_time,to_time);

		//秒数を分に変換する
		long minute = time / 60;

		// 時間
		long hour = minute / 60;

		// 日
		long day = hour / 24;

		// 表示する文字列
		string text = "0分前";
		
		
		// The largest unit that is at least 1 wins. For example, 7500 seconds gives minute 125,
		// hour 2 and day 0, so "2時間前". A future time gives a zero or negative minute count: -30 s
		// truncates to minute 0 and shows "0分前", while -120 s keeps the default "0分前".
		if (day >99) {
			//「三桁目」
			text = "99日前";
		}
		else if (day > 0) {
			//日前
			text = day.ToString().ToUpper()+"日前";
		} else if (hour > 0) {
			//時間前
			text = hour.ToString().ToUpper()+"時間前";
		} else if (minute >= 0) {
			//分前
			text = minute.ToString().ToUpper()+"分前";
		}
		return text;
	}
	
	public static string DeadlineTimeString( string to_time ,DateTimeOffset from_time )
	{
		Debug.Log ("to_time:"+to_time);

		// Only the exact zero placeholder means no deadline. An empty string goes on to a zero
		// span and ends as "期限ぎれ直前".
		if ( to_time==ZeroTime)
		{
			return "無期限";
		}
		
		// 有効期限算出
		long lTime = (long)ServerTimeSpan(to_time, from_time );

		// 秒を分に変換
		long lMinute = lTime / 60;
		// The span is measured from the deadline to from_time, so a future deadline is negative
		// and is flipped here. For example, a deadline 90 minutes ahead gives -5400 s, lMinute -90
		// then 90, lHour 1, so "あと1時間".
		lMinute = -lMinute;
	
		// 時間算出
		long lHour = lMinute / 60;
	
		// 日付算出
		long lDay = lHour / 24;

		Debug.Log ("time:day[ "+lDay+" ] hour[ "+lHour+" ] minute[ "+lMinute+" ]");

		// 表示する文字列
		string strFriend = string.Empty;
		// 日単位
		if (lDay > 0) {
			strFriend = "あと"+lDay+"日";
			// Day counts of 999 or more are shown as 999.
			if(lDay >= 999)
			{
				strFriend = "あと999日";
			}
		}
		// 時間単位
		else if (lHour > 0) {
			strFriend = "あと"+lHour+"時間";
		}
		// 分単位
		else if (lMinute > 0) {
			strFriend = "あと"+lMinute+"分";
		}
		// いずれでもない(期限ギレ)
		else
		{
			// Reached when less than a minute remains or the deadline has already passed.
			strFriend = "期限ぎれ直前";
		}
		return strFriend;
	}

	// APIから受け取った情報から個人情報のみの詳細情報へ変換を行う
	public static Profile ConvertFriendToProfile( Friend f )
	{
		Profile p = new Profile();
		
		p.id					= f.id;
		p.name					= f.name;
		p.comment				= f.comment;
		p.level					= f.level;
		p.exp					= f.exp;
		p.active_point			= f.active_point;
		p.leader_unit			= f.leader_unit;
		p.entry_words			= f.entry_words;
		p.skill_words			= f.skill_words;
		p.help_words			= f.help_words;
		p.death_words			= f.death_words;
		p.past_ranking			= f.past_ranking;
		p.friend_count			= f.friend_count;
		p.friend_max			= f.friend_max;
		// is_friend is true only when the local friend list has an entry with this id.
		p.is_friend 			= ( Player.SearchFriend( f.id ) == null?false:true);
		p.logged_in_at			= f.logged_in_at;

		return p;
	}
	
	public static Profile ConvertFriendToProfile( FriendSelf f )
	{
		Profile p = new Profile();
		
		p.id					= f.id;
		p.name					= f.name;
		p.comment				= f.comment;
		p.level					= f.level;
		p.exp					= f.exp;
		p.active_point			= f.active_point;
		p.leader_unit			= f.leader_unit;
		p.entry_words			= f.entry_words;
		p.skill_words			= f.skill_words;
		p.help_words			= f.help_words;
		p.death_words			= f.death_words;
		p.past_ranking			= f.past_ranking;
		p.friend_count			= f.friend_count;
		p.friend_max			= f.friend_max;
		p.is_friend 			= ( Player.SearchFriend( f.id ) == null?false:true);
		p.logged_in_at			= f.logged_in_at;
		
		return p;
	}
	
	// APIから受け取った情報から個人情報のみの詳細情報へ変換を行う
	public static Profile ConvertFriendToProfile( FriendQuest f )
	{
		Profile p = new Profile();
		
		p.id					= f.id;
		p.name					= f.name;
		p.comment				= f.comment;
		p.level					= f.level;
		p.exp					= f.exp;
		p.active_point			= f.active_point;
		p.leader_unit			= f.leader_unit;
		p.entry_words			= f.entry_words;
		p.skill_words			= f.skill_words;
		p.help_words			= f.help_words;
		p.death_words			= f.death_words;
		p.past_ranking			= f.past_ranking;
		p.friend_count			= f.friend_count;
		p.friend_max			= f.friend_max;
		p.is_friend 			= ( Player.SearchFriend( f.id ) == null?false:true);
		p.logged_in_at			= f.logged_in_at;
		return p;
	}
	// APIから受け取った情報から個人情報のみの詳細情報へ変換を行う

	public static Profile ConvertMatchingVSListToProfile( MatchingBattleList f )
	{
		// Only the fields below are copied. active_point and the word fields keep the defaults of
		// a new Profile.
		Profile p = new Profile();
		
		p.id					= f.id;
		p.name					= f.name;
		p.comment				= f.comment;
		p.level					= f.level;
		p.exp					= f.exp;
		
		p.leader_unit			= f.leader_unit;
		
		p.past_ranking 			= f.past_ranking;
		p.friend_count			= f.friend_count;
		p.friend_max			= f.friend_max;
		p.is_friend 			= ( Player.SearchFriend( f.id ) == null?false:true);
		p.logged_in_at			= f.logged_in_at;

		return p;
	}
}
