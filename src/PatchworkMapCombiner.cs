/*
 * Defines small holders for per-material submesh ranges, plus a VertexBuilder that splits a mesh's
 * submeshes into compact vertex arrays. VertexBuilder.Rebuild walks each submesh that passes the
 * material-name filters, copies each referenced vertex's attributes once per submesh, and rewrites
 * triangle indices against the new arrays. Results land in the public dst fields, and
 * dstSubmeshRevMap ties each output submesh back to its source submesh index.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zip;
using LitJson;

[System.Serializable]
public class MeshPatchworkInfo
{
  public string materialname = null;
  public int submesh;
  public int startindex;
  public int indexcount = 0;
}

public class MaterialIndexSubmeshInfo
{
  public int index;
  public int startindex;
  public int indexcount;

  /// <summary>
  /// Starts with an empty range (start and count zero) for the given index.
  /// </summary>
  public MaterialIndexSubmeshInfo(int idx)
  {
    index = idx;
    startindex = 0;
    indexcount = 0;
  }
}

public class MaterialIndex
{
  public Material material = null;
  public List<MaterialIndexSubmeshInfo> submesh = new List<MaterialIndexSubmeshInfo>();
}

public class VertexBuilder
{
  public Vector3[] dstVertices = null;
  public Vector3[] dstNormals = null;
  public Vector4[] dstTangents = null;
  public Vector2[] dstUv1 = null;
  public Vector2[] dstUv2 = null;
  public Color[] dstColors = null;
  public BoneWeight[] dstWeights = null;
  /// <summary>
  /// One index list per kept submesh; the indices point into the shared dst vertex arrays, not into
  /// per-submesh arrays.
  /// </summary>
  public int[][] dstSubmesh = null;
  /// <summary>
  /// Entry i holds the source submesh number that output submesh i came from.
  /// </summary>
  public int[] dstSubmeshRevMap = null;

  public void Rebuild(
    Mesh src,
    Material[] srcmaterials,
    string mat_contain, string mat_discontain,
    Vector3[] srcVertices, 
    Vector3[] srcNormals,
    Vector4[] srcTangents,
    Vector2[] srcUv1, 
    Vector2[] srcUv2,
    Color[] srcColors, 
    BoneWeight[] srcWeights)
  {
    // A null source attribute gives a null list, so that attribute is skipped during copying and
    // left null in the output.
    List<Vector3> dstVertices = (srcVertices == null) ? null : new List<Vector3>();
    List<Vector3> dstNormals = (srcNormals == null) ? null : new List<Vector3>();
    List<Vector4> dstTangents = (srcTangents == null) ? null : new List<Vector4>();
    List<Vector2> dstUv1 = (srcUv1 == null) ? null : new List<Vector2>();
    List<Vector2> dstUv2 = (srcUv2 == null) ? null : new List<Vector2>();
    List<Color> dstColors = (srcColors == null) ? null : new List<Color>();
    List<BoneWeight> dstWeights = (srcWeights == null) ? null : new List<BoneWeight>();

    List<List<int>> dstSubmesh = new List<List<int>>();
    List<int> dstSubmeshRevMap = new List<int>();
    int dstVertexCount = 0;

    for (int submesh = 0; submesh < src.subMeshCount; ++submesh)
    {
      // Filtering needs srcmaterials to have at least subMeshCount entries. The first test keeps
      // only names starting with mat_contain, and the second drops names starting with
      // mat_discontain.
      if (srcmaterials != null
       && mat_contain != null
       && !srcmaterials[submesh].name.StartsWith(mat_contain))
        continue;
      
      if (srcmaterials != null
       && mat_discontain != null
       && srcmaterials[submesh].name.StartsWith(mat_discontain))
        continue;
        
      // The map is fresh for each submesh, so a vertex shared by two kept submeshes is copied
      // twice, once per submesh.
      Dictionary<int, int> dstVtxMap = new Dictionary<int, int>();

      int smid = dstSubmesh.Count;
      dstSubmesh.Add(new List<int>());
      dstSubmeshRevMap.Add(submesh);

      int[] indices = src.GetTriangles(submesh);
      for (int i = 0; i < indices.Length; ++i)
      {
        // if the first time referred to, add vertex to new vertices list,
        if (!dstVtxMap.ContainsKey(indices[i]))
        {
          // Example: with dstVertexCount at 0, indices 5,7,5 add source vertices 5 and 7 as 0 and
          // 1 and emit 0,1,0.
          dstSubmesh[smid].Add(dstVertexCount);
          dstVtxMap.Add(indices[i], dstVertexCount++);
          
          if (dstVertices != null) dstVertices.Add(srcVertices[indices[i]]);
          if (dstNormals != null) dstNormals.Add(srcNormals[indices[i]]);
          if (dstTangents != null) dstTangents.Add(srcTangents[indices[i]]);
          if (dstUv1 != null) dstUv1.Add(srcUv1[indices[i]]);
          if (dstUv2 != null) dstUv2.Add(srcUv2[indices[i]]);
          if (dstColors != null) dstColors.Add(srcColors[indices[i]]);
          if (dstWeights != null) dstWeights.Add( srcWeights[indices[i]]);
        }
        // use this vertex instead
        else
        {
          dstSubmesh[smid].Add(dstVtxMap[indices[i]]);
        }
      }
    }
    
    this.dstVertices = (dstVertices == null) ? null : dstVertices.ToArray();
    this.dstNormals = (dstNormals == null) ? null : dstNormals.ToArray();
    this.dstTangents = (dstTangents == null) ? null : dstTangents.ToArray();
    this.dstUv1 = (dstUv1 == null) ? null : dstUv1.ToArray();
    this.dstUv2 = (dstUv2 == null) ? null : dstUv2.ToArray();
    this.dstColors = (dstColors == null) ? null : dstColors.ToArray();
    this.dstWeights = (dstWeights == null) ? null : dstWeights.ToArray();
    // Fields are replaced on every call, so earlier results are discarded.
    this.dstSubmesh = new int[dstSubmesh.Count][];
    for (int i = 0; i < dstSubmesh.Count; ++i)
      this.dstSubmesh[i] = dstSubmesh[i].ToArray();
      
    this.dstSubmeshRevMap = dstSubmeshRevMap.ToArray();
  }
}
