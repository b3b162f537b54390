/*
 * While trace is set and a target exists, lerps toward it at moveSpeed per TimeProxy second, never
 * closing more than 3×deltaTime of the remaining gap in one frame.
 */
using UnityEngine;

public class RealTimeFairyController : MonoBehaviour
{
	public float moveSpeed;
	public Transform target;

	public bool trace;

	void Update()
	{
		if( trace && target != null )
		{
			float deltaTime = TimeProxy.deltaTime;

			// ターゲットに対する距離から補間割合を求める
			float rate = Mathf.Min( 1.0f, moveSpeed * deltaTime / Vector3.Distance( transform.position, target.transform.position ) );

			// ターゲットから離れた時は１フレームでワープしないように追いつく速さを制限しておく
			rate = Mathf.Min( rate, 3.0f * deltaTime );

			transform.position = Vector3.Lerp( transform.position, target.transform.position, rate );
		}
	}
}
