/*
 * Component exposing one serialized string ID on its object.
 */
using UnityEngine;

public class TutorialTag : MonoBehaviour
{
	public string ID;	// チュートリアルに制御を返すタグ
}
