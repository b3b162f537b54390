using UnityEngine;

/// <summary>
/// アイコンのプレハブの印。設定は同じオブジェクトの UIIconData が持つ
/// </summary>
public class PrefabData : MonoBehaviour
{
}
