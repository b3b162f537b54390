// Stand-in for the Unity engine: Camera; renders nothing, but maps points between world, viewport and screen
// through its transform and a perspective or orthographic projection, as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		Matrix4x4? m_Projection;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }

		// Normalized viewport rectangle on the screen.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

		// The game may set its own projection; ResetProjectionMatrix returns to the one computed from the fields.
		public Matrix4x4 projectionMatrix
		{
			get { return m_Projection ?? ComputeProjection(); }
			set { m_Projection = value; }
		}
		public void ResetProjectionMatrix() { m_Projection = null; }

		Matrix4x4 ComputeProjection()
		{
			float n = nearClipPlane, f = farClipPlane;
			Matrix4x4 m = new Matrix4x4();
			if (orthographic)
			{
				m.m00 = 1f / (orthographicSize * aspect);
				m.m11 = 1f / orthographicSize;
				m.m22 = -2f / (f - n);
				m.m23 = -(f + n) / (f - n);
				m.m33 = 1f;
			}
			else
			{
				float c = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				m.m00 = c / aspect;
				m.m11 = c;
				m.m22 = -(f + n) / (f - n);
				m.m23 = -2f * f * n / (f - n);
				m.m32 = -1f;
			}
			return m;
		}

		// World to camera space: camera looks down -z there (OpenGL convention), as in Unity.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Transform t = transform;
				Matrix4x4 w = t != null ? Matrix4x4.TRS(t.position, t.rotation, Vector3.one) : Matrix4x4.identity;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * w.inverse;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(p);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
		}

		// The point at depth v.z in front of the camera, through viewport point (v.x, v.y).
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
			Vector3 a = inv.MultiplyPoint(new Vector3(nx, ny, -1f)), b = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			float t = b.z != a.z ? (-v.z - a.z) / (b.z - a.z) : 0f;
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(Vector3.LerpUnclamped(a, b, t));
		}

		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z);
		}

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			Matrix4x4 inv = projectionMatrix.inverse, toWorld = worldToCameraMatrix.inverse;
			float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
			Vector3 a = toWorld.MultiplyPoint3x4(inv.MultiplyPoint(new Vector3(nx, ny, -1f)));
			Vector3 b = toWorld.MultiplyPoint3x4(inv.MultiplyPoint(new Vector3(nx, ny, 1f)));
			return new Ray(a, b - a);
		}

		// Nothing is drawn, so there is nothing to replace.
		public void SetReplacementShader(Shader shader, string replacementTag) { }

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> r = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled)
						r.Add(c);
				return r.ToArray();
			}
		}
	}
}
