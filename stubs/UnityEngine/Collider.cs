// Stand-in for the Unity engine: colliders; a collider's own Raycast tests the ray against its shape, there is no physics scene.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		// Every collider made (scene, prefab or clone), for the trigger step; destroyed ones are dropped there.
		internal static readonly List<Collider> made = new List<Collider>();

		public Collider() { made.Add(this); }

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// World box of the shape's local box, through the transform.
		public Bounds bounds
		{
			// Computed even for a disabled collider, whereas Unity gives an empty box when the
			// collider is disabled or its object inactive.
			get
			{
				Bounds local = LocalBounds;
				Transform t = transform;
				if (t == null)
					return local;
				Matrix4x4 m = t.localToWorldMatrix;
				Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
				Vector3 ext = new Vector3(
					Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
					Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
					Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
				return new Bounds(c, ext * 2f);
			}
		}

		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		// As in Unity, a ray starting inside the shape does not hit it.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !Intersect(ray, out float t, out Vector3 n) || t > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = this };
			return true;
		}

		// Entry into the world box (the shape of box, sphere and capsule colliders here).
		internal virtual bool Intersect(Ray ray, out float t, out Vector3 normal)
		{
			Bounds b = bounds;
			Vector3 o = ray.origin, d = ray.direction, mn = b.min, mx = b.max;
			float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
			normal = Vector3.zero;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < mn[i] || o[i] > mx[i])
						return false;
					continue;
				}
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float x = t1;
					t1 = t2;
					t2 = x;
				}
				if (t1 > tin)
				{
					tin = t1;
					normal = Vector3.zero;
					normal[i] = d[i] > 0f ? -1f : 1f;
				}
				tout = Mathf.Min(tout, t2);
			}
			t = tin;
			return tin >= 0f && tin <= tout;
		}

		public Vector3 ClosestPointOnBounds(Vector3 p)
		{
			Bounds b = bounds;
			return Vector3.Max(b.min, Vector3.Min(b.max, p));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override Bounds LocalBounds
		{
			get
			{
				Vector3 s = Vector3.one * radius * 2f;
				s[direction] = Mathf.Max(height, radius * 2f);
				return new Bounds(center, s);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; } }

		// The nearest of the mesh's triangles, either side (Moller-Trumbore).
		internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
		{
			t = float.PositiveInfinity;
			normal = Vector3.zero;
			if (sharedMesh == null)
				return false;
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3[] v = sharedMesh.vertices;
			int[] tri = sharedMesh.triangles;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = m.MultiplyPoint3x4(v[tri[i]]), e1 = m.MultiplyPoint3x4(v[tri[i + 1]]) - a, e2 = m.MultiplyPoint3x4(v[tri[i + 2]]) - a;
				Vector3 p = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-12f)
					continue;
				Vector3 s = ray.origin - a, q = Vector3.Cross(s, e1);
				float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ray.direction, q) / det, d = Vector3.Dot(e2, q) / det;
				if (u >= 0f && w >= 0f && u + w <= 1f && d >= 0f && d < t)
				{
					t = d;
					normal = Vector3.Cross(e1, e2).normalized;
				}
			}
			return !float.IsPositiveInfinity(t);
		}
	}

	/// <summary>
	/// Empty here, whereas Unity's Collider2D has bounds, isTrigger, enabled and its other members.
	/// </summary>
	public class Collider2D : Behaviour
	{
	}
}
