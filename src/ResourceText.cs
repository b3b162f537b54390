/// <summary>
/// リソースのパスに使う文字
/// </summary>
public static class ResourceText
{
	public const string PathSeparator = "/";
}
