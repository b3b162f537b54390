/*
 * Static helpers: random numbers from one shared CRandom, a running attack ID counter, reparenting
 * that keeps local transform values, a signed horizontal angle between two directions, and a
 * component search up the parent chain.
 */
using UnityEngine;

public class SystemFunc
{
	static CRandom m_Rnd = new CRandom();
	
	public static int rand(int min, int max)
	{
		// Arguments are cast to uint, so a negative int becomes a large unsigned value.
		return (int)m_Rnd.rand((uint)min, (uint)max);
	}
	public static int rand(int N/*0〜(N-1)*/)
	{
		return (int)m_Rnd.rand((uint)N);
	}
	public static void Randomize()
	{
		// Seeds from milliseconds since startup.
		m_Rnd.seed((uint)Mathf.FloorToInt(Time.realtimeSinceStartup * 1000));
	}

	// 攻撃ID
	static int m_AttackID = 1;
	public static int GetAttackID()
	{
		// Post-increment: the first call returns 1, the next 2, shared by all callers.
		return m_AttackID++;
	}
	
	// 親子並べ替えでズレるのを修正する
	public static void SetParentTransform(Transform parent, Transform item)
	{
		// Setting Transform.parent keeps the world pose and changes the local values, so the local
		// values are saved first and restored afterwards.
		Vector3 pos = item.localPosition;
		Vector3 scale = item.localScale;
		Quaternion quat = item.localRotation;
		item.parent = parent;
		item.localPosition = pos;
		item.localScale = scale;
		item.localRotation = quat;
	}

	/// <summary>
	/// Flattens both vectors onto XZ. Acos of the dot gives the unsigned angle from 0 to 180, and
	/// Asin of the cross product's y gives the sign but folds beyond 90. Example: front (0,0,1) and
	/// dir (1,0,-1) give 135 from Acos and 45 from Asin, which is mirrored to 180 - 45 = 135. NaN
	/// from rounding just outside -1..1 returns false with 0.
	/// </summary>
	public static bool SumRotateDirectionDegY(Vector3 front, Vector3 dir, out float deg)
	{
		front.y = 0;
		dir.y = 0;
		front.Normalize();
		dir.Normalize();
		float angleRad = Mathf.Acos( Vector3.Dot(front, dir) );
		float rotateRad = Mathf.Asin( Vector3.Cross(front, dir).y );
		if(float.IsNaN(rotateRad) || float.IsNaN(angleRad))
		{
			deg = 0;
			return false;
		}
		float angleDeg = angleRad * Mathf.Rad2Deg;
		float rotateDeg = rotateRad * Mathf.Rad2Deg;
		if(90 < angleDeg)
		{
			if(0 <= rotateDeg)
			{
				rotateDeg = 180 - rotateDeg;
			}else
			{
				rotateDeg = -180 - rotateDeg;
			}
		}
		deg = rotateDeg;
		return true;
	}
	
	/// <summary>
	/// Same computation, returning 0 instead of a flag when NaN appears.
	/// </summary>
	public static float SumRotateDirectionDegY(Vector3 front, Vector3 dir)
	{
		front.y = 0;
		dir.y = 0;
		front.Normalize();
		dir.Normalize();
		float angleRad = Mathf.Acos( Vector3.Dot(front, dir) );
		float rotateRad = Mathf.Asin( Vector3.Cross(front, dir).y );
		if(float.IsNaN(rotateRad) || float.IsNaN(angleRad))
		{
			return 0;
		}
		float angleDeg = angleRad * Mathf.Rad2Deg;
		float rotateDeg = rotateRad * Mathf.Rad2Deg;
		if(90 < angleDeg)
		{
			if(0 <= rotateDeg)
			{
				rotateDeg = 180 - rotateDeg;
			}else
			{
				rotateDeg = -180 - rotateDeg;
			}
		}
		return rotateDeg;
	}
	
	public static Type SearchComponent<Type>(GameObject obj) where Type : Component
	{
		// Walks from obj up through each parent and returns the first match, or null past the
		// root.
		for(; obj != null; obj = (obj.transform.parent != null) ? obj.transform.parent.gameObject : null)
		{
			Type comp = obj.GetComponent<Type>();
			if(comp != null)
			{
				return comp;
			}
		}
		return null;
	}
}
