/*
 * Static helpers for clamped interpolation, snapping near a target, interval tests, capped
 * addition and element-wise list comparison.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public static class MathUtil {

	public static float Lerp(float _from, float _to,
	                 		 float t
                    		 )
	{
		// t is clamped to [0,1]: from 2 to 10 with t 0.25 gives 4, and t 1.5 gives 10.
		return _from + ( _to - _from ) * Mathf.Clamp01( t );
	}

	public static float LerpNearFix( float _from, float _to, float t, float _margin )
	{
		// Returns _to once the remaining gap is within _margin in either direction, e.g. 9.8 to 10
		// with margin 0.5 gives 10; equal values go to Lerp, which returns _to.
		if (
			( _from < _to
			  && _to <= _from + _margin
			)
		 || (_from > _to
			 && _from - _margin <= _to
			)
		 )
		{
			return _to;
		}
		return Lerp( _from, _to, t );
	}


	public static bool Between(float _num, float _lower, float _upper, bool _inclusive = false ) {
		return _inclusive ? _lower <= _num && _num <= _upper : _lower < _num && _num < _upper;
	}

	public static bool CheckRange( Vector3 _a, Vector3 _b, float _distance )
	{
		// Distance is never negative, so this is true only when 0 < distance < |_distance|;
		// identical points give false.
		return Between ( Vector3.Distance( _a, _b ), -Mathf.Abs( _distance ), Mathf.Abs( _distance ), false );
	}

    public static float AddNumber(float _num, float _add, float _max)
    {
        // Result never exceeds _max: 8 + 5 with max 10 gives 10.
        return (_num + _add < _max) ? _num + _add : _max;
    }

    public static bool ArrayEquals<T>(List<T> ary1, List<T> ary2)
    {
        bool b = true;

        // The same reference, including both null, counts as equal; one null or a different Count
        // gives false before any element is compared.
        if (object.ReferenceEquals(ary1, ary2))
        {
            b = true;
        }
        else if (ary1 == null || ary2 == null || ary1.Count != ary2.Count )
        {
            b = false;
        }
        else {
            for (int i = 0; i < ary1.Count; ++i)
            {
                if (!ary1[i].Equals(ary2[i]))
                {
                    b = false;
                    break;
                }
            }
        }

        return b;
    }
}
