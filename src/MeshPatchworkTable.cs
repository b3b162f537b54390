using UnityEngine;

/// <summary>
/// キャラクターのメッシュ継ぎ合わせ表（アセット）
/// </summary>
public class MeshPatchworkTable : ScriptableObject
{
}
