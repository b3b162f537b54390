/*
 * A component that holds an ordered MovieEvent array; its debug properties are not serialized.
 */
using UnityEngine;

public class StageMovie : MonoBehaviour {

	[SerializeField]
	public MovieEvent[] elements;
	
	public StageMovie DebugCopySource {get;set;}
	public StageMovie DebugPlayTarget {get;set;}

}
