// Stand-in for the Unity engine: NavMesh queries and agents. There is no baked navmesh: the walkable area is
// taken as a band 10 units wide across x, unbounded in z (queries keep their height), and paths are straight.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public struct NavMeshHit
	{
		public Vector3 position { get; internal set; }
		public int mask { get; internal set; }
	}

	public struct NavMeshTriangulation
	{
		public Vector3[] vertices;
		public int[] indices;
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		const float HalfWidth = 5f;

		// The nearest walkable point within maxDistance: the query itself, pulled into the band across x.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			Vector3 p = sourcePosition;
			p.x = Mathf.Clamp(p.x, -HalfWidth, HalfWidth);
			hit = new NavMeshHit();
			if (Mathf.Abs(p.x - sourcePosition.x) > maxDistance)
				return false;
			hit = new NavMeshHit { position = p, mask = 1 };
			return true;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new Vector3[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		// The band as one long quad at height 0, facing up.
		public static NavMeshTriangulation CalculateTriangulation()
		{
			const float L = 10000f;
			return new NavMeshTriangulation
			{
				vertices = new Vector3[] { new Vector3(-HalfWidth, 0f, -L), new Vector3(-HalfWidth, 0f, L), new Vector3(HalfWidth, 0f, L), new Vector3(HalfWidth, 0f, -L) },
				indices = new int[] { 0, 1, 2, 0, 2, 3 }
			};
		}
	}

	// Walks straight at its destination at its speed (Step), moving its transform while it drives it; Move and Warp shift it.
	// No navmesh path is planned: pathStatus reports a straight (partial) path, never a complete one.
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_HasPath;
		static readonly List<NavMeshAgent> s_Made = new List<NavMeshAgent>();

		public NavMeshAgent() { s_Made.Add(this); }

		public float speed { get; set; } = 3.5f;
		public float radius { get; set; } = 0.5f;
		public float baseOffset { get; set; }
		public int walkableMask { get; set; } = -1;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathPartial;
		public Vector3 nextPosition { get; set; }

		public Vector3 destination
		{
			get { return m_Destination; }
			set
			{
				NavMeshHit hit;
				m_HasPath = NavMesh.SamplePosition(value, out hit, float.MaxValue, walkableMask);
				pathStatus = m_HasPath ? NavMeshPathStatus.PathPartial : NavMeshPathStatus.PathInvalid;
				m_Destination = hit.position;
			}
		}

		Vector3 position { get { return updatePosition && transform != null ? transform.position : nextPosition; } }

		public float remainingDistance { get { return Vector3.Distance(position, m_Destination); } }

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { return NavMesh.CalculatePath(position, targetPosition, walkableMask, path); }

		public void Move(Vector3 offset)
		{
			NavMeshHit hit;
			NavMesh.SamplePosition(position + offset, out hit, float.MaxValue, walkableMask);
			nextPosition = hit.position;
			if (updatePosition && transform != null)
				transform.position = nextPosition;
		}

		public bool Warp(Vector3 newPosition)
		{
			m_HasPath = false;
			nextPosition = newPosition;
			if (transform != null)
				transform.position = newPosition;
			return true;
		}

		// The frame loop's navigation step (after Update): each driving agent walks up to speed x deltaTime toward its destination,
		// unless the step would bring it nearer another agent than their two radii (avoidance: it waits).
		internal static void StepAll()
		{
			s_Made.RemoveAll(a => a.m_Destroyed);
			NavMeshAgent[] all = s_Made.Where(a => a.enabled && a.gameObject.activeInHierarchy).ToArray();
			foreach (NavMeshAgent a in all)
			{
				if (!a.updatePosition || !a.m_HasPath)
					continue;
				Vector3 p = a.transform.position, to = a.m_Destination - p;
				float d = to.magnitude, step = a.speed * Time.deltaTime;
				Vector3 next = d <= step ? a.m_Destination : p + to * (step / d);
				if (all.Any(o => o != a && Vector3.Distance(next, o.transform.position) < a.radius + o.radius && Vector3.Distance(next, o.transform.position) < Vector3.Distance(p, o.transform.position)))
					continue;
				a.transform.position = next;
				a.m_HasPath = d > step;
			}
		}
	}

	public class NavMeshObstacle : Behaviour
	{
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public bool carving { get; set; }
	}
}
