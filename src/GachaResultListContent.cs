/*
 * Leaves each row as it is: SetContent ignores its owner and index.
 */
using UnityEngine;

public class GachaResultListContent : CameraListViewContent
{
    public override void SetContent(CameraListView owner, int index)
    {
    }
}
