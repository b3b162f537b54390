/// <summary>ミッションの分類。値はマスターの整数</summary>
public enum MissionType
{
}
