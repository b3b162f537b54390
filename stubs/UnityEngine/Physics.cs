// Stand-in for the Unity engine: rigid bodies, collisions and Physics; there is no physics scene, so rays hit nothing.
// Triggers meet by their colliders' world boxes (Simulate, each fixed step).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	// Keeps velocities; nothing integrates them. Position and rotation are the transform's.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public float mass { get; set; } = 1f;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}
		public void MoveRotation(Quaternion rot) { rotation = rot; }

		// A force or torque only changes the held velocity (Force and Acceleration act over one fixed step).
		static Vector3 Change(Vector3 f, ForceMode mode, float mass)
		{
			switch (mode)
			{
				case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode, mass); }
		public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += Change(torque, mode, mass); }
		public void WakeUp() { }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		// Pairs of enabled colliders, one a trigger, one with a rigidbody (on it or above), layers not ignored, whose boxes
		// meet: OnTriggerEnter to both objects when they start to meet, OnTriggerExit when they part (not when one is disabled or gone).
		internal static void Simulate()
		{
			Collider.made.RemoveAll(c => c.m_Destroyed);
			HashSet<Collider> all = new HashSet<Collider>(Collider.made.Where(c => c.enabled && c.gameObject.activeInHierarchy));
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in all.Where(c => c.isTrigger).ToArray())
				foreach (Collider b in all)
				{
					int la = a.gameObject.layer, lb = b.gameObject.layer;
					if (b != a && !(b.isTrigger && b.GetInstanceID() < a.GetInstanceID()) && !ignoredLayers.Contains((System.Math.Min(la, lb), System.Math.Max(la, lb)))
						&& (a.GetComponentInParent<Rigidbody>() != null || b.GetComponentInParent<Rigidbody>() != null) && Meet(a.bounds, b.bounds))
						now.Add((a, b));
				}
			foreach (var p in now.Except(s_Touching).ToArray())
				Touch(p, "OnTriggerEnter");
			foreach (var p in s_Touching.Except(now).Where(p => all.Contains(p.Item1) && all.Contains(p.Item2)).ToArray())
				Touch(p, "OnTriggerExit");
			s_Touching = now;
		}

		static bool Meet(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
		}

		static void Touch((Collider a, Collider b) p, string message)
		{
			Engine.Send(new[] { p.a.gameObject }, message, p.b, SendMessageOptions.DontRequireReceiver);
			Engine.Send(new[] { p.b.gameObject }, message, p.a, SendMessageOptions.DontRequireReceiver);
		}
	}
}
