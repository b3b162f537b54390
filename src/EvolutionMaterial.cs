/// <summary>
/// Turns the material amounts stored in the shared menu data into evolution points and then into a
/// success percentage for the chosen base unit.
/// </summary>
public class EvolutionMaterial
{
	// 現素材の総Pointを計算
	public static int GetTotalPoint()
	{
		int point = 0;
		for (int i = 0; i < MenuGameData.GetInstance().EvolutionMaterialItems.Count; ++i) {
			MstItem.Param	mstItem	= MstItem.instance.Search(MenuGameData.GetInstance().EvolutionMaterialItems[i].MstItemID);
			// Offline, every item is worth 100 points per unit of amount; negative amounts count
			// as zero.
			int addpoint = Player.offline ? 100 : mstItem.param;


			int amount = MenuGameData.GetInstance().EvolutionMaterialItems[i].Amount <= 0 ? 0 : MenuGameData.GetInstance().EvolutionMaterialItems[i].Amount;
			point += ( amount * addpoint );
		}

		return point;
	}

	// 現素材で、今の選択ユニットに対する進化成功確率を取得する
	public static int GetEvolutionSuccessRate()
	{
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID);


		MstUnitEvolution.Param evolution	= null;
		if (unit != null) {
			// The first entry whose unit master id matches is used; with no unit or no match the
			// rate stays 0.
			foreach (MstUnitEvolution.Param param in MstUnitEvolution.instance.list) {
				if (param.mstUnitId == unit.mst_id) {
					evolution = param;
					break;
				}

			}
		}

		// 確立％を計算
		int rate	= 0;
		if ( evolution != null ) {
			int total = GetTotalPoint();
			int needPoint = evolution.needPoint;
			// Integer division truncates: 250 points against a needPoint of 300 gives 25000 / 300
			// = 83, and totals above needPoint give more than 100.
			rate = total * 100 / needPoint;
		}

		return rate;
	}
}
