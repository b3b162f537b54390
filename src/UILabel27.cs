/// <summary>
/// 3D 空間に置くラベル（ダメージ表示）
/// </summary>
public class UILabel27 : UILabel
{
}
