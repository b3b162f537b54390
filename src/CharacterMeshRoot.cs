/*
 * Data-only component that groups a character's skinned renderer and patchwork table, its
 * collision offset and scale, optional nav mesh obstacle settings, and a list of surface
 * priorities.
 */
using UnityEngine;

public class CharacterMeshRoot : MonoBehaviour {
	public SkinnedMeshRenderer m_SkinnedMeshRenderer;
	public MeshPatchworkTable m_MeshPatchworkTable = null;
	public Vector3 m_CollisionOffset = new Vector3(0, 0, 0);
	public Vector3 m_CollisionScale = new Vector3(1, 1, 1);

	public bool m_UseNavMeshObstacle = false;
	public float m_NavMeshObstacleHeight = 2.0f;
	public float m_NavMeshObstacleRadius = 0.5f;
	public Vector3 m_NavMeshObstacleOffset = new Vector3(0, 0, 0);
	public Vector3 m_NavMeshObstacleScale = new Vector3(1, 1, 1);
	public string[] m_SurfacePriorities = null;
}
