using UnityEngine;

public class BuffData
{
	public BuffType  type;			// 効果の種類
	public float     param;			// 効果.
	public bool      percent;		// 効果がパーセント指定か。
	public BuffLife  lifeType;		// 継続のタイプ

	/// <summary>
	/// Meaning depends on lifeType.
	/// </summary>
	public float     expiredTime;	// 生存タイム.

	/// <summary>
	/// The unit the buff is applied to.
	/// </summary>
	public UnitController owner;	// bufを受けて居るユニット.

	public GameObject effect;	// 再生されているエフェクト
}
