/*
 * Static helpers with no shared state, built around Unity hierarchies, NGUI tweens and effects.
 * Effect spawners scale particle sizes by world scale after placement, reparenting keeps local
 * values, searches walk up through parents or depth-first through children, and the time
 * formatters turn seconds into short text.
 */
using UnityEngine;
using System.Collections.Generic;

public class Util
{
	/// <summary>
    /// intの符号を調べる
    /// </summary>
    /// <returns>符号なら1、負号なら-1、それ以外なら0</returns>
    public static int step(long v)
    {
        // Gives the sign of v: 5 gives 1, -3 gives -1 and 0 gives 0.
        if (0 < v)
            return 1;
        else if (v < 0)
            return -1;
        else
            return 0;
    }
	
    /// <summary>
    /// エフェクトをGameObjectとしてインスタンス化する
    /// </summary>
    /// <param name="src">読み込み済みのエフェクトのGameObject</param>
    /// <returns>ゲームにセットしたエフェクトのGameObject</returns>
    public static GameObject Instantiate(GameObject src , Transform parent)
    {
        // The clone is parented before the particle scaling below, so lossyScale already includes
        // the parent's scale.
        GameObject obj = UnityEngine.Object.Instantiate(src);
        SetParent(obj , parent );

        // パーティクルのサイズを変更
        foreach ( ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>() )
        {
            // Each start size is multiplied by the mean of the three world scale axes; e.g.
            // lossyScale (2, 1, 3) gives 2, so a start size of 0.5 becomes 1.
            float baseScale = (ps.transform.lossyScale.x + ps.transform.lossyScale.y + ps.transform.lossyScale.z) * (1.0f/3.0f);
            ps.startSize = ps.startSize * baseScale;
        }

        return obj;
    }

    /// <summary>
    /// エフェクトをGameObjectとしてインスタンス化する（親のサイズ違いからくる見た目のずれを修正する）
    /// </summary>
    /// <param name="src">読み込み済みのエフェクトのGameObject</param>
    /// <returns>ゲームにセットしたエフェクトのGameObject</returns>
    public static GameObject RootEffectInstantiate(GameObject src, Transform parent)
    {
        // The clone stays unparented, so its local values equal world values: it takes the
        // parent's world position, rotation and scale but does not follow the parent when it moves
        // later.
        GameObject obj = UnityEngine.Object.Instantiate(src);

        // 基点となる部位に設定しなおす
        obj.transform.localPosition = parent.position;
        obj.transform.localRotation = parent.rotation;
        obj.transform.localScale = parent.lossyScale;
        
        // パーティクルのサイズを変更
        foreach (ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>())
        {
            float baseScale = (ps.transform.lossyScale.x + ps.transform.lossyScale.y + ps.transform.lossyScale.z) * (1.0f / 3.0f);
            ps.startSize = ps.startSize * baseScale;
        }

        return obj;
    }


    /// <summary>
    /// 親を指定しつつ、位置をそのままに親の座標系に対して相対的に動くようにする
    /// </summary>
    public static void SetParent( GameObject go , Transform parent )
    {
        Transform t = go.transform;
        // Local values are saved because assigning a parent keeps the world pose and rewrites
        // them; restoring them places the object relative to the new parent instead.
        Vector3 pos = t.localPosition;
        Vector3 scale = t.localScale;
        Quaternion rot = t.localRotation;

        t.parent = parent;

        t.localPosition = pos;
        t.localScale = scale;
        t.localRotation = rot;
    }

    /// <summary>
    /// 子供要素をすべて削除
    /// </summary>
    public static void DeleteAllChildren(Transform parent)
    {
        // Children are copied into a list first, because detaching empties the parent and the loop
        // over parent could not reach them afterwards.
        List<Transform> children = new List<Transform>();

        foreach (Transform child in parent)
        {
            children.Add(child);
        }

        // Prefabの場合は親から切り離さないと消せないようだ…
        parent.DetachChildren();

        // Destroy is deferred to the end of the frame and is only allowed in play mode; in edit
        // mode DestroyImmediate is used instead.
        if (Application.isPlaying)
        {
        	foreach (Transform child in children)
       		{
            	Object.Destroy(child.gameObject);
        	}
        }
        else
        {
        	foreach (Transform child in children)
       		{
            	Object.DestroyImmediate(child.gameObject);
        	}
        }
    }

    /// <summary>
    /// Tweenのfrom情報に戻す。出現モーション途中でドドドとかなるのを回避するため
    /// </summary>
    public static void ResetTweenFrom( UITweener tweener )
    {
        // Alpha
        TweenAlpha tweenAlpha = tweener as TweenAlpha;
        // Each tween type is checked on its own; alpha is only reset when a UIWidget sits on the
        // same object as the tweener.
        if ( tweenAlpha != null )
        {
            UIWidget widget = tweener.gameObject.GetComponent<UIWidget>();
            if( widget != null )
            {
                widget.alpha = tweenAlpha.from;
            }
        }

        // Position
        TweenPosition tweenPosition = tweener as TweenPosition;
        if (tweenPosition != null)
        {
            tweener.transform.localPosition = tweenPosition.from;
        }

        // Scale
        TweenScale tweenScale = tweener as TweenScale;
        if (tweenScale != null)
        {
            tweener.transform.localScale = tweenScale.from;
        }

        // Rotation
        TweenRotation tweenRotation = tweener as TweenRotation;
        if ( tweenRotation != null )
        {
            // Rotation tween from values are Euler angles, so they are converted to a quaternion.
            tweener.transform.localRotation = Quaternion.Euler( tweenRotation.from );
        }
    }
    
    /// <summary>
    /// ゲームオブジェクトにアタッチされたTweenアニメーションをすべて再生する
    /// </summary>
    public static void PlayTweenAll( GameObject gameObject , bool forward )
    {
        // Group -1 means no group filter.
        Util.PlayTweenAll(gameObject , forward , -1);
    }

    /// <summary>
    /// ゲームオブジェクトにアタッチされたTweenアニメーションをすべて再生する
    /// </summary>
    public static void PlayTweenAll(GameObject gameObject, bool forward, int tweenGroup)
    {
        UITweener[] tweens = gameObject.GetComponents<UITweener>();
        Util.PlayTweenAll( tweens , forward , tweenGroup );
    } 

    public static void PlayTweenAll( UITweener[] tweens , bool forward, int tweenGroup )
    {
        if ( tweens.Length == 0 )
        {
            return;
        }

        for (int i = 0, imax = tweens.Length; i < imax; ++i)
        {
            UITweener tween = tweens[i];
            // Any negative group plays every tween; otherwise only tweens whose group matches
            // exactly are played.
            if (tweenGroup >= 0 && tween.tweenGroup != tweenGroup)
            {
                continue;
            }

            tween.Play(forward);
        }
    }
    
    /// <summary>
    /// 子要素を名前から探す
    /// </summary>
    public static Transform FindInChildren(Transform root, string name)
    {
        // Depth-first search of all descendants, not root itself: each child's subtree is searched
        // before its next sibling, so the first match in that order wins, and null comes back if
        // there is none.
        int n = root.childCount;

        for (int i = 0; i < n; ++i )
        {
            Transform child    = root.GetChild(i);
            if (child.gameObject.name == name)
                return child;

            Transform ret = FindInChildren(child, name);
            if (ret != null) return ret;
        }

        return null;
    }
    
    /// <summary>
    /// from直下のオブジェクトをすべてtoの直下に移動する
    /// </summary>
    public static void ChangeParentAllChildren(Transform from, Transform to)
    {
        // Iterates from the last child because reparenting removes the child from from and shifts
        // the indices after it; since each moved child is appended under to, the children end up
        // in reverse order.
        for (int i = from.childCount - 1; i >= 0; --i)
        {
            Transform child = from.GetChild(i);
            Vector3 pos = child.localPosition;
            Vector3 scale = child.localScale;
            Quaternion rotate = child.localRotation;
            child.parent = to;
            child.localPosition = pos;
            child.localScale = scale;
            child.localRotation = rotate;
        }
    }

    /// <summary>
    /// もっとも終了が遅いTweenを返す
    /// </summary>
    public static UITweener GetLongestTween(GameObject gameObject)
    {
        UITweener[] tweens = gameObject.GetComponents<UITweener>();
        if (tweens.Length == 0)
        {
            return null;
        }

        // End time is duration plus delay, and the strict comparison keeps the earlier tween on
        // ties; e.g. 1 s with a 0.5 s delay (1.5) beats 1.2 s with none (1.2).
        UITweener retTween = null;
        for (int i = 0, imax = tweens.Length; i < imax; ++i)
        {
            UITweener tween = tweens[i];

            if (retTween == null)
            {
                retTween = tween;
            }
            else if ( retTween.duration + retTween.delay < tween.duration + tween.delay )
            {
                retTween = tween;
            }
        }

        return retTween;
    }

    /// <summary>
    /// もっとも終了が遅いTweenを返す
    /// </summary>
    public static UITweener GetLongestTweenInChildren(GameObject gameObject, int tweenGroup)
    {
        // Searches this object and its children. Unlike PlayTweenAll, the group must match
        // exactly, and null is returned when no tween in that group exists.
        UITweener[] tweens = gameObject.GetComponentsInChildren<UITweener>();
        if (tweens.Length == 0)
        {
            return null;
        }

        UITweener retTween = null;
        for (int i = 0, imax = tweens.Length; i < imax; ++i)
        {
            UITweener tween = tweens[i];
            if (tween.tweenGroup != tweenGroup )
            {
                continue;
            }

            if (retTween == null)
            {
                retTween = tween;
            }
            else if (retTween.duration + retTween.delay < tween.duration + tween.delay)
            {
                retTween = tween;
            }
        }

        return retTween;
    }

    /// <summary>
    /// target含めてすべての親から探して返す
    /// </summary>
	public static T FindComponentInParents<T>(Transform target) where T : MonoBehaviour
	{
        T retScript = null;
        do
        {
            // Checks target first, then each ancestor in turn; the loop ends when the parent is
            // null, which returns null.
            retScript = target.gameObject.GetComponent<T>();
            if (retScript != null)
            {
                return retScript;
            }
            //  親が無いなら終わり
            target = target.parent;
        } while (target);

        return null;
	}

    /// <summary>
    /// 与えられたtargetNameの親の参照を返す。
    /// </summary>
	public static Transform FindParentFromName(Transform child, string targetName)
	{
        Transform parent;
		// Only ancestors are compared, never child itself; the nearest ancestor with the name is
		// returned, or null once the root is passed.
		for ( ; child != null; child=parent )
        {
            parent = child.parent;
            if (parent == null)
            {
                return null;
            }
			if (parent.name == targetName)
            {
                return parent;
            }
        }

		return null;
	}
	
	/// <summary>
    /// ２次ベジエ曲線
    /// </summary>
    /// <param name="p1">始点</param>
    /// <param name="p2">制御点</param>
    /// <param name="p3">終点</param>
    /// <param name="t">媒介変数（0.0-1.0）</param>
    public static Vector3 Bezier2( Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1.0f - t;
        // The weights are (1-t)², 2t(1-t) and t², so t 0 gives p1, t 1 gives p3 and t 0.5 gives
        // 0.25 p1 + 0.5 p2 + 0.25 p3. t is not clamped.
        return t * t * p3 + 2.0f * t * u * p2 + u * u * p1;
    }
    
    /// <summary>
    /// エフェクトを有効化する
    /// </summary>
    /// <param name="effect">対象のエフェクト</param>
    /// <returns>有効化したエフェクト</returns>
    public static GameObject ActiveEffect(GameObject effect)
    {
        //  楔形はアクティブにジャンプが発生するので、非アクティブの状態で
        //  生成して、そこから有効にする
        
        ParticleSystem[] parSysArray = effect.GetComponentsInChildren<ParticleSystem>();
        // Adds ActiveParticle to the object of every particle system found under the effect.
        foreach (ParticleSystem parSys in parSysArray)
        {
            parSys.gameObject.AddComponent<ActiveParticle>();
        }
        
        //  楔形のパーティクルの発射後に、ロックオンマークを出す為には
        //  非アクティブから有効への制御が必要
        
        Animation[] anmArray = effect.GetComponentsInChildren<Animation>();
        // Plays each Animation forward through ActiveAnimation; the same object that was passed in
        // is returned.
        foreach (Animation anm in anmArray)
        {
            ActiveAnimation.Play(anm, AnimationOrTween.Direction.Forward);
        }
        
        return effect;
    }

    /// <summary>
    /// クリップの名前を返す
    /// </summary>
    public static string ClipName( AnimationClip clip )
    {
        if( null == clip )
        {
            return string.Empty;
        }

        // The instance ID keeps names unique for clips that share a name; e.g. a clip named Idle
        // with ID -1200 gives Idle_-1200. Null gives an empty string.
        return clip.name + "_" + clip.GetInstanceID().ToString();
    }

    /// <summary>
    /// 残りの時間を文字列に変換する
    /// </summary>
    public static string TimeToRemainingTime(double t)
    {
        // The thresholds are exclusive: over a day shows whole days, over two hours whole hours,
        // over a minute minutes with one added, and anything else the under-a-minute text.
        if ( 24 * 60 * 60 < t )
        {
            int days = Mathf.FloorToInt((float)t / (24 * 60 * 60));
            return days.ToString() + "日";
        }
        
        if ( 2 * 60 * 60 < t )
        {
            int hour = Mathf.FloorToInt((float)t / (60 * 60));
            return hour.ToString() + "時間";
        }
        
        if ( 1 * 60 < t )
        {
            // The result is floor plus one, so 61 s gives 2 and 5400 s gives 91; exact multiples
            // also get one added, e.g. 120 s gives 3.
            int minute = Mathf.FloorToInt((float)t / (60)) + 1;
            return minute.ToString() + "分";
        }

        return "1分以内";
    }

    /// <summary>
    /// 残りの時間を文字列に変換する(　詳細風 )
    /// </summary>
    public static string TimeToRemainingTimeDetail(double t)
    {
        if (24 * 60 * 60 < t)
        {
            int days = Mathf.FloorToInt((float)t / (24 * 60 * 60));
            return days.ToString() + "日";
        }

        if (2 * 60 * 60 < t)
        {
            int hour = Mathf.FloorToInt((float)t / (60 * 60));
            return hour.ToString() + "時間";
        }

        // Up to two hours the text is minutes and seconds, so the minutes can exceed 59, e.g. 7199
        // s gives 119:59; zero or negative time gives 00:00.
        if (0 < t)
        {
            int minute = Mathf.FloorToInt( (float)(t / (60)) );
            // Seconds are t modulo 60, floored; e.g. 59.5 s gives 00:59.
            return minute.ToString("00") + ":" +  Mathf.FloorToInt( (float)(t % 60) ).ToString("00");
        }

        return "00:00";
    }

}
