/// <summary>
/// 別のアトラスを介して描くスプライト。ウィジェットとして alpha を持ち、Tween の対象になる
/// </summary>
public class UISpriteIndirect : UIWidget
{
}
