/// <summary>
/// Defines SUCCESS as the integer status code 0.
/// </summary>
public class Response
{
	public const int SUCCESS = 0;
}
