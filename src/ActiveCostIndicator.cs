/*
 * Shows the entry cost for the selected stage and difficulty, using the active point indicator's
 * labels. GetActivePoint gives the cost to display and GetActiveMaxPoint gives the stage's cost
 * value. Update recomputes both every frame from the MenuGameData selection, writes them to the
 * labels, and picks a color tag by comparing the difficulty's minimum cost with the cost of the
 * starter units and pickup forces.
 */
using UnityEngine;
using System.Linq;

public class ActiveCostIndicator : ActivePointIndicator
{
    public override int GetActivePoint(){

		// ゲームの進行状況に紐づいたステージ挑戦pt計算
		int stageId = MenuGameData.GetInstance().SelectStage;
		MstStage.Param mstStage = MstStage.instance.Search(stageId);
		MstMap.Param map_data = GameInfo.StageMainMap( mstStage );
		// With no main map the cost is 0. Movie, line defense and tower defense maps also return 0
		// below.
		if( map_data == null ) { return 0; }
		// 映画なら0
		if (map_data.mapType == MapType.Movie) { return 0; }
		// ディフェンスのコストは表示しなくて良い
		if (map_data.mapType == MapType.LineDefense || map_data.mapType == MapType.TowerDefense) { return 0; }

		// マルチレイドは再開日時を確認する
		if (map_data.mapType == MapType.MultiRaid && Player.raidstages != null) {
			var raidId = MenuGameData.GetInstance().SelectRaid;
			var data = System.Array.Find<RaidStage>(Player.raidstages, it => { return it.id == raidId; });
			// 再開日時が未設定なら0
			if (data != null && string.Compare("0000-00-00 00:00:00", data.restart_at) == 0 ){ return 0; }
		}

        int result = AdvanceMapSelectSideMenuContent.GetStarterUnitsAndPickupFriendlyForcesCost();

		// The result is the larger of the party cost and the difficulty's minimum. On Hard, a
		// party cost of 8 with hardLeastCost 12 gives 12, and a party cost of 15 gives 15.
		switch( MenuGameData.GetInstance().SelectDifficulty )
		{
		case (int)StageDifficulty.VeryHard:
			result = Mathf.Max( result,mstStage.veryHardLeastCost );
			break;
		case (int)StageDifficulty.Hard:
			result = Mathf.Max( result,mstStage.hardLeastCost );
			break;
		default:
			result = Mathf.Max( result,mstStage.leastCost );
			break;
		}

        return result;
    }
    protected override int GetActiveMaxPoint()
    {
		// ゲームの進行状況に紐づいたステージ挑戦pt計算
		int stageId = MenuGameData.GetInstance().SelectStage;
		MstStage.Param mstStage = MstStage.instance.Search(stageId);
		
		return (mstStage == null) ? 0 : mstStage.cost;
    }

    /// <summary>
    /// アクティブポイントの更新
    /// </summary>
    void Update()
    {
		int p = GetActivePoint();
		int mp = GetActiveMaxPoint();
		int stageId = MenuGameData.GetInstance().SelectStage;
		MstStage.Param mstStage = MstStage.instance.Search(stageId);
		int starter = AdvanceMapSelectSideMenuContent.GetStarterUnitsAndPickupFriendlyForcesCost();

		if (mstStage == null){
			return;
		}
		int leastCost;
		switch( MenuGameData.GetInstance().SelectDifficulty )
		{
		case (int)StageDifficulty.VeryHard:
			leastCost = mstStage.veryHardLeastCost;
			break;
		case (int)StageDifficulty.Hard:
			leastCost = mstStage.hardLeastCost;
			break;
		default:
			leastCost = mstStage.leastCost;
			break;
		}
		
		// A minimum above the party cost takes the first color tag. Otherwise, a party cost above
		// the stage cost takes the second: least 5, party 12, cost 10 gives the second tag. Any
		// other case gets no tag.
		if( leastCost > starter )
		{
			_ActivePoint.text = "[28AFFF]" + p.ToString();
		}else if( mp < starter ){
        	_ActivePoint.text = "[FF0000]" + p.ToString();
		}else{
			_ActivePoint.text = p.ToString();
		}

        _MaxActivePoint.text = mp.ToString();

        _ActivePoint.gameObject.SetActive(true);
        _MaxActivePoint.gameObject.SetActive(true);
    }
}
