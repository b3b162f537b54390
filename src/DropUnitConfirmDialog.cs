/*
 * A Window subclass that only holds the drop confirmation's unit icons, text label and OK button,
 * plus a static instance property.
 */
using UnityEngine;
/// <summary>
/// ユニットドロップ時の確認画面を実装します。
/// </summary>
public class DropUnitConfirmDialog : Window {

	public GameObject[] unitIcons;				///ドロップ対象のアイコン配列。ドロップ前の男女を区別する場合⇒[男、女、男]
	public UILabel		label		;			///プレイヤーに対して表示するテキスト
	public UIButton	okButton	;			///ドロップ実行可能を表す決定ボタン

	static public DropUnitConfirmDialog instance { get; private set; }
}
