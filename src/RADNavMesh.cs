/*
 * Stores navigation-mesh build settings, the source meshes and the resulting mesh bytes, with no
 * logic of its own.
 */
using UnityEngine;
using EGEngine;

public class RADNavMesh : MonoBehaviour
{
    //SourceMeshes to build the mesh
    public MeshFilter[] m_SrcMeshes;
    
    //Cells Settings
    public float m_cellSize = 1f;
    public float m_cellHeight = 1f;

    //Agent
    public float m_agentHeight = 0.2f;
    public float m_agentRadius = 0.2f;
    public float m_agentMaxClimb = 4f;
    public float m_agentMaxSlope = 45f;
    
    //Region
    public int m_regionMinSize = 5;
    public int m_regionMergeSize = 2;
    
    //Partitioning
    public int m_edgeMaxLen = 3;
    public float m_edgeMaxError = 1f;
    
    //Polygonization
    public int m_vertsPerPoly = 6;
    
    //Detail Mesh
    public int m_detailSampleDist;
    public int m_detailSampleMaxError;
    
    /// <summary>
    /// RADNavMeshQuery.Awake loads these bytes; a null or empty array leaves that query without a
    /// mesh.
    /// </summary>
    [HideInInspector]
    public byte[] m_NavMeshData;
}
