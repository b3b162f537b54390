// Stand-in for NGUI: NGUITools, NGUIMath, NGUIText and RealTime helpers.
using System;
using UnityEngine;

static public class NGUITools
{
	static public GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	static public void Destroy(UnityEngine.Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	static public T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : FindInParents<T>(go.transform);
	}

	static public T FindInParents<T>(Transform trans) where T : Component
	{
		for (; trans != null; trans = trans.parent)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	static public bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	static public void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	static public void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	static public string GetHierarchy(GameObject obj)
	{
		if (obj == null) return "";
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return "\"" + path + "\"";
	}

	// Widgets under a moved object look for their panel again.
	static public void MarkParentAsChanged(GameObject go)
	{
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
		{
			w.RemoveFromPanel();
			w.MarkAsChanged();
		}
	}
}

static public class NGUIMath
{
	// Fraction of the way a spring of this strength covers in deltaTime.
	static float SpringFactor(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		return 1f - Mathf.Exp(-strength * deltaTime);
	}

	static public float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	static public Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	// Velocity is in units per 1/60 s; it decays and the distance covered meanwhile is returned.
	static public Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		float decay = Mathf.Exp(-strength * deltaTime);
		Vector2 offset = velocity * (60f * (1f - decay) / strength);
		velocity *= decay;
		return offset;
	}

	// Offset that brings the rect inside the area, or makes a larger rect cover the area.
	static public Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		return new Vector2(Constrain(minRect.x, maxRect.x, minArea.x, maxArea.x),
			Constrain(minRect.y, maxRect.y, minArea.y, maxArea.y));
	}

	// Bounds of the active widgets under content, in relativeTo's space; false when there are none.
	static internal bool RelativeWidgetBounds(Transform relativeTo, Transform content, out Bounds b)
	{
		b = new Bounds();
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(c);
				if (any) b.Encapsulate(p);
				else b = new Bounds(p, Vector3.zero);
				any = true;
			}
		}
		return any;
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		bool larger = (max - min) > (areaMax - areaMin);
		if (larger ? min > areaMin : min < areaMin) return areaMin - min;
		if (larger ? max < areaMax : max > areaMax) return areaMax - max;
		return 0f;
	}
}

static public class NGUIText
{
	static bool IsHex(char c)
	{
		return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
	}

	static bool IsHexRun(string s, int start, int count)
	{
		for (int i = 0; i < count; ++i) if (!IsHex(s[start + i])) return false;
		return true;
	}

	// Recognises a markup tag at index ([-], [b], [/i], [sub], [url=..], [rrggbb], [rrggbbaa] ...)
	// and moves index past it.
	static public bool ParseSymbol(string text, ref int index)
	{
		if (text == null || index < 0 || index + 2 >= text.Length || text[index] != '[') return false;
		int close = text.IndexOf(']', index + 1);
		if (close < 0) return false;
		string tag = text.Substring(index + 1, close - index - 1);
		bool ok;
		switch (tag)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url":
				ok = true;
				break;
			default:
				ok = tag.StartsWith("url=", StringComparison.Ordinal)
					|| ((tag.Length == 6 || tag.Length == 8) && IsHexRun(tag, 0, tag.Length));
				break;
		}
		if (ok) index = close + 1;
		return ok;
	}
}

// Time that ignores the time scale, on the engine's unscaled clock.
static public class RealTime
{
	static public float time { get { return Time.unscaledTime; } }
	static public float deltaTime { get { return Time.unscaledDeltaTime; } }
}
