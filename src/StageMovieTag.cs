/*
 * Inspector data holder: an object id and a linked GameObject.
 */
using UnityEngine;

public class StageMovieTag : MonoBehaviour {
	public int					ObjectId;
	public GameObject			m_Injection;
}
