/// <summary>
/// Two board positions with implicit values: Bottom is 0 and Center is 1.
/// </summary>
public enum BoardPlace
{
    Bottom,
    Center,
}
