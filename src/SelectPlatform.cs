/// <summary>対象プラットフォーム。値はマスターの整数</summary>
public enum SelectPlatform
{
}
