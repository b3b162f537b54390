using UnityEngine;

/// <summary>
/// Plain world entry with no validation of its ids.
/// </summary>
public class WorldItem
{
    public int mst_id;

    public string name;

    public WorldType worldType;

    /// <summary>
    /// 背景アセット固有ID
    /// </summary>
    public int backgroundModel;

    /// <summary>
    /// BGM制御に使用するキー
    /// </summary>
    public int bgmId;
}
