/*
 * Keeps last-update timestamps in PlayerPrefs as "yyyy-MM-dd HH:mm:ss" strings, using UTC shifted
 * by a fixed nine hours. The notice board check compares elapsed minutes, and the login bonus
 * check asks whether a 04:00 boundary has passed; a missing key falls back to a fixed early
 * timestamp, so both checks return true.
 */
using UnityEngine;
using System;

public class TempSavaDataManager
{
	public static string NowDate()
	{
		// Fixed offset from UTC, independent of the device time zone.
		DateTime nowDateTime = DateTime.UtcNow.Add(new TimeSpan(9, 0, 0));
		return nowDateTime.ToString("yyyy-MM-dd HH:mm:ss");
	}

	public static bool CheckNoticeBoardLastupdate(int elapsedMinutes)
	{
		string lastupdate = PlayerPrefs.GetString("notice_board_lastupdate");
		if (lastupdate == string.Empty)
		{
			lastupdate = "2000-01-01 00:00:00";
		}

		DateTime nowDate = DateTime.UtcNow.Add(new TimeSpan(9, 0, 0));
		// Example: a 10:00 last update checked at 11:00 with elapsedMinutes 60 gives 60, which
		// returns true.
		TimeSpan ts = nowDate - DateTime.Parse(lastupdate);
		if (ts.TotalMinutes >= elapsedMinutes)
		{
			return true;
		}

		return false;
	}

	public static void SaveNoticeBoardLastupdate()
	{
		PlayerPrefs.SetString("notice_board_lastupdate", NowDate());
		PlayerPrefs.Save();
	}

	public static bool CheckLoginBonusLastupdate()
	{
		string lastupdate = PlayerPrefs.GetString("login_bonus_lastupdate");
		if (lastupdate == string.Empty)
		{
			lastupdate = "2000-01-01 00:00:00";
		}

		var nowDate     = DateTime.UtcNow.Add(new TimeSpan(9, 0, 0));
		var now = nowDate.ToString("yyyy-MM-dd HH:mm:ss");

		var lastupdateDate = DateTime.Parse(lastupdate);

		DateTime nextDate;
		string s;
		// The boundary is 04:00 on the same day for updates before 04:00, and otherwise 04:00 on
		// the next day. Example: 03:30 gives a boundary 30 minutes later, while 09:00 waits until
		// 04:00 tomorrow. The comparison is strictly later.
		if (lastupdateDate.Hour < 4)
		{
			s = lastupdateDate.Year.ToString("0000") + "-" + lastupdateDate.Month.ToString("00") + "-" + lastupdateDate.Day.ToString("00") + " 04:00:00";
			nextDate = DateTime.Parse(s);
		}else{
			var nextDay =  lastupdateDate.AddDays(1);
			s = nextDay.Year.ToString("0000") + "-" + nextDay.Month.ToString("00") + "-" + nextDay.Day.ToString("00") + " 04:00:00";

			nextDate = DateTime.Parse(s);
		}

		Debug.Log("+++++ nowdate : " + now + " / lastupdate : " + lastupdate);
		Debug.Log("now.Date : " + nowDate + " / next.Date : " + nextDate);

		if (nowDate > nextDate)
		{
			Debug.Log("更新");
			return true;
		}

		return false;
	}

	public static void SaveLoginBonusLastupdate(string value)
	{
		PlayerPrefs.SetString("login_bonus_lastupdate", value);
		PlayerPrefs.Save();
	}

	public static void ResetLoginBonusLastupdate()
	{
		// Unlike the save methods, this does not call PlayerPrefs.Save.
		PlayerPrefs.SetString("login_bonus_lastupdate", "2001-01-01 00:00:00");
	}
}
