/*
 * Plain data holders for result screens: a friend icon with its message, and one unit's entry and
 * HP values.
 */
using UnityEngine;

[System.Serializable]
public class ResultInterfaceFriend
{
	public UIIcon icon;
	public UITypewriter message;
}

public class ResultUnitData
{
	public EntryUnit.ENTRYTYPE type;		// ユニットタイプ
	public int mst_id;						// マスタID
	public bool participation;				// 参加ラベル
	public int startHP;						// 開始HP
	public int clearHP;						// クリアHP
}
