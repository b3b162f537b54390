/// <summary>バフやデバフの持続規定をする</summary>
public enum BuffLife
{
	/// <summary>eternal = param4に永続を指定</summary>
	Eternal		= 0,

	/// <summary>time = param4に時間(秒)を指定</summary>
	Time		= 1,

	/// <summary>owner = スキル発動者に依存</summary>
	Owner		= 2,
}
