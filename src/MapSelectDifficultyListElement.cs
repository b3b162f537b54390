/*
 * A stage card that picks the least-cost figure for one difficulty and shows it with the
 * difficulty name. It then runs the base card setup and makes itself visible, and its button
 * handlers pass clicks to the owner object by SendMessage.
 */
using UnityEngine;

/// <summary>
/// 難易度ごとのステージカード。difficultyLevel は 0 NORMAL, 1 HARD, 2 MAX
/// </summary>
public class MapSelectDifficultyListElement : MapSelectListElement
{
	[SerializeField]
	private UILabel _Difficulty = null;
	[SerializeField]
	private UILabel _LeastCost = null;

	private static readonly string[] DifficultyNames = { "NORMAL", "HARD", "MAX" };

	/// <summary>
	/// 難易度名（difficultyVisible のときだけ表示）と、その難易度の最低コストを出す
	/// </summary>
	public void Initialize(MstStage.Param mstStage, MstMap.Param mstMainMap, GameObject owner,
		ActiveCostIndicator cost, int difficultyLevel, bool difficultyVisible)
	{
		// Clamping keeps any level usable, so -1 becomes NORMAL and 5 becomes MAX, and the
		// DifficultyNames index below cannot go out of range.
		difficultyLevel = Mathf.Clamp(difficultyLevel, 0, 2);
		_minimumStageCost = difficultyLevel == 2 ? mstStage.veryHardLeastCost
			: difficultyLevel == 1 ? mstStage.hardLeastCost : mstStage.leastCost;
		if (_Difficulty != null)
		{
			_Difficulty.text = DifficultyNames[difficultyLevel];
			_Difficulty.gameObject.SetActive(difficultyVisible);
		}
		if (_LeastCost != null)
		{
			_LeastCost.text = _minimumStageCost.ToString();
		}
		base.Initialize(mstStage, mstMainMap, owner, cost);
		// The card is switched on only after every label and the base setup are done.
		gameObject.SetActive(true);
	}

	public void OnGameStartClicked()
	{
		if (_Owner != null)
		{
			// SendMessage without options requires a receiver, so Unity logs an error if no
			// component on the owner handles this name.
			_Owner.SendMessage("OnGameStartClicked");
		}
	}

	public void OnCancelScrollView()
	{
		if (_Owner != null)
		{
			_Owner.SendMessage("OnCancelScrollView");
		}
	}

	public void OnItemUseButton()
	{
		if (_Owner != null)
		{
			_Owner.SendMessage("OnItemUseButton");
		}
	}
}
