/*
 * Empty component; its constructor does nothing.
 */
using UnityEngine;

public class FriendListViewFooter : MonoBehaviour
{	
	public FriendListViewFooter()
	{
	}
}
