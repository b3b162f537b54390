/*
 * Holds an element's index in the wrapping scroll list, which sets its x position, plus a sort id;
 * both are editable in the inspector.
 */
using UnityEngine;

public class InfiniteScrollNode : MonoBehaviour
{
    [SerializeField]
    int _Index;
    public int Index { get { return _Index; } set { _Index = value; } }

	[SerializeField]
	int _SortID;
	public int SortID { get { return _SortID; } set { _SortID = value; } }
}
