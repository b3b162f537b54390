/*
 * Writes a player's match count and win count, plus the current winning streak when a streak label
 * is assigned.
 */
using UnityEngine;

/// <summary>
/// プレイヤーの対戦戦績
/// </summary>
public class ArenaResult : MonoBehaviour {

	[SerializeField] UILabel _MatchCount;
	[SerializeField] UILabel _WinCount;
	[SerializeField] UILabel _WinningStreak;

	public void Set(int match, int win, int winning_streak)
	{
		_MatchCount.text = match.ToString();
		_WinCount.text = win.ToString();
		
		if(_WinningStreak != null) {
			// A streak is shown only from 2 wins up, so 3 gives "3連勝中!!". Otherwise the label's
			// parent object is hidden.
			if(winning_streak > 1) {
				_WinningStreak.text = winning_streak.ToString() + "連勝中!!";
				_WinningStreak.transform.parent.gameObject.SetActive(true);
			}
			else {
				_WinningStreak.transform.parent.gameObject.SetActive(false);
			}
		}
	}
}
