/*
 * Steps a one-dimensional spring. Update moves pos toward target with a velocity V that KU speeds
 * up, capped at KD times the distance. Once both the distance and the speed fall under the E
 * thresholds, pos snaps to target and V becomes zero. Snapped then stays true until Reset.
 */
using UnityEngine;

public class PositionSpring
{
	public float KU;
	public float KD;
	public float E = 0.5f;
	public float V;
	public bool Snapped;

	public void SetKV(float ku, float kd, float v, float e)
	{
		KU = ku;
		KD = kd;
		V = v;
		E = e;
	}


	public float Update(float target, float pos, float dt, bool skipTransition = false )
	{
		float dif = target - pos;
		if (skipTransition || 
			(Mathf.Abs(dif) < E && Mathf.Abs(V) < E * 2f))
		{
			pos = target;
			V = 0f;
			Snapped = true;
		}
		else
		{
			// Limits dt so KD*dt is at most 1; KD 10 with dt 0.2 becomes 0.1.
			if (1f <= KD * dt)	{ dt = 1f / KD;	}

			float tv = dif * KD;
			V = V + dif * KU * dt;

			// Keeps V in the direction of dif and no larger than tv, so a step cannot overshoot
			// target.
			if (0f < tv)
			{
				if (tv < V || V < 0f)
				{
					V = tv;
				}
			}
			else
			{
				if (V < tv || 0f < V)
				{
					V = tv;
				}
			}


			pos += V * dt;
		}

		return pos;
	}


	public void Reset()
	{
		V = 0;
		Snapped = false;
	}
}
