/*
 * Static helpers that build a Unity Mesh from other meshes: an exact copy, a merge that keeps
 * chosen index ranges of one mesh and appends whole extra meshes, a merge of ordered part meshes
 * into paired submeshes, and two rebuilds that route vertices through VertexBuilder and tag each
 * vertex with a color code. The merging methods lay out every per-vertex array in the same mesh
 * order and pad any mesh that lacks an attribute. Because of this, one running vertex base can
 * shift triangle indices and one running bindpose base can shift bone indices. Each method sets
 * vertex positions before submesh count and triangles, then recalculates bounds and calls Optimize
 * on the result. CopyMeshWithCompositeMaterial also writes startindex and indexcount back into the
 * MaterialIndex entries it is given.
 */
using UnityEngine;
using System.Collections.Generic;

//カスタムメッシュ作成ユーティリティ
public class MeshTool {

//マテリアル置換シェーダリスト。
//textured_multiply_vertexcolor
public const string SHADER_MATCAP = "SP/MatCap/Vertex/Textured Multiply"; 
public const string SHADER_MATCAP_4_MATERIAL = "SP/MatCap/Vertex/Textured Multiply 4 Material";
public const string SHADER_MATCAP_4_MATERIAL_1_INNER = "SP/MatCap/Vertex/Textured Multiply 4 Material Inner 1";
public const string SHADER_MATCAP_4_MATERIAL_2_INNER = "SP/MatCap/Vertex/Textured Multiply 4 Material Inner 2";
public const string SHADER_MATCAP_4_MATERIAL_2_MESH = "SP/MatCap/Vertex/Textured Multiply 4 Material 2 Mesh";
//textured_multiply_vertexcolor_bumped
public const string SHADER_MATCAP_NM = "SP/MatCap/Vertex/Textured Multiply Bumped";
public const string SHADER_MATCAP_NM_4_MATERIAL = "SP/MatCap/Vertex/Textured Multiply Bumped 4 Material";
public const string SHADER_MATCAP_NM_4_MATERIAL_1_INNER = "SP/MatCap/Vertex/Textured Multiply Bumped 4 Material Inner 1";
public const string SHADER_MATCAP_NM_4_MATERIAL_2_INNER = "SP/MatCap/Vertex/Textured Multiply Bumped 4 Material Inner 2";
public const string SHADER_MATCAP_NM_4_MATERIAL_2_MESH = "SP/MatCap/Vertex/Textured Multiply Bumped 4 Material 2 Mesh";

//メッシュ完全コピー
public static void CopyMesh( Mesh dst, Mesh src )
{
	// Empty or missing arrays become null on dst rather than empty arrays, and non-empty ones are
	// cloned, so dst gets its own array objects. vertices is assigned first because it sets the
	// vertex count that the other per-vertex arrays must match.
	dst.vertices		=	(src.vertices == null)		|| (0 >= src.vertices.Length)		? null : src.vertices    .Clone() as Vector3[];
	dst.normals			=	(src.normals == null)		|| (0 >= src.normals.Length)		? null : src.normals     .Clone() as Vector3[];
	dst.tangents		=	(src.tangents == null)		|| (0 >= src.tangents.Length)		? null : src.tangents    .Clone() as Vector4[];
	dst.uv				=	(src.uv == null)			|| (0 >= src.uv.Length)				? null : src.uv          .Clone() as Vector2[];
	dst.uv2				=	(src.uv2 == null)			|| (0 >= src.uv2.Length)			? null : src.uv2         .Clone() as Vector2[];
	dst.colors			=	(src.colors == null)		|| (0 >= src.colors.Length)			? null : src.colors      .Clone() as Color[];
	dst.bindposes		=	(src.bindposes == null)		|| (0 >= src.bindposes.Length)		? null : src.bindposes   .Clone() as Matrix4x4[];
	dst.boneWeights		=	(src.boneWeights == null)	|| (0 >= src.boneWeights.Length)	? null : src.boneWeights .Clone() as BoneWeight[];

	// subMeshCount must be set before SetTriangles, which only accepts submesh indices below it.
	// Each submesh's index list is copied as is, since the vertex order is unchanged.
	dst.subMeshCount	=	src.subMeshCount;
	for( int i=0; i<src.subMeshCount; ++i )
	{
		dst.SetTriangles( src.GetTriangles(i) , i );
	}
	// The copied bounds are immediately replaced by RecalculateBounds from the new vertices.
	// Optimize may then reorder vertices and indices for rendering, so afterwards dst's vertex
	// order need not match src.
	dst.bounds			=	src.bounds;
	dst.RecalculateBounds();
	dst.Optimize();
}



//メッシュ部分コピー（結合）

public static void PartialCopyMesh( Mesh dst, Mesh src, MeshPatchworkInfo[] patchworks, Mesh[] meshes )
{
    // offset is the merged vertex count: src first, then each mesh in meshes order. Example: src
    // with 100 vertices and meshes with 40 and 20 give 160. The first extra mesh occupies 100..139
    // and the second occupies 140..159.
    int			offset	=	src.vertexCount;
    foreach( Mesh mesh in meshes ){ offset	+=	mesh.vertexCount; }


	// An attribute is written to dst when at least one input has it. Otherwise dst keeps whatever
	// it already held for that attribute.
	bool	exist	=	(src.vertices != null)	&& (0 < src.vertices.Length);
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.vertices != null)	&& (0 < mesh.vertices.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector3[]	values	=	new Vector3[offset];
		
		// Index 0 is src and later indices walk meshes. This order must match offset and the
		// triangle pass below.
		for( int j=0; j<(1 + meshes.Length); ++j )
		{
			Mesh	mesh	=	j==0	?	src	:	meshes[j-1];
        	int		count	=	mesh.vertexCount;
        	// Each mesh fills its own slot of vertexCount entries: len source values, then
        	// defaults for the rest. The next mesh therefore starts at voffset + count even when
        	// this one lacks the attribute.
        	int		len		=	(mesh.vertices == null) || (0 >= mesh.vertices.Length) ? 0 : mesh.vertices.Length;
			System.Array.Copy( mesh.vertices, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector3( 0, 0, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.vertices						=	values;
	}

	exist	=	(src.normals != null)	&& (0 < src.normals.Length);
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.normals != null)	&& (0 < mesh.normals.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector3[]	values	=	new Vector3[offset];
		
		for( int j=0; j<(1 + meshes.Length); ++j )
		{
			Mesh	mesh	=	j==0	?	src	:	meshes[j-1];
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.normals == null) || (0 >= mesh.normals.Length) ? 0 : mesh.normals.Length;
			System.Array.Copy( mesh.normals, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	// Missing normals are padded with straight up (0,1,0).
	        	values[voffset + i]		=	new Vector3( 0, 1, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.normals							=	values;
	}

	exist	=	(src.tangents != null)	&& (0 < src.tangents.Length);
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.tangents != null)	&& (0 < mesh.tangents.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector4[]	values	=	new Vector4[offset];
		
		for( int j=0; j<(1 + meshes.Length); ++j )
		{
			Mesh	mesh	=	j==0	?	src	:	meshes[j-1];
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.tangents == null) || (0 >= mesh.tangents.Length) ? 0 : mesh.tangents.Length;
			System.Array.Copy( mesh.tangents, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	// Missing tangents are padded with a zero direction and w = 1.
	        	values[voffset + i]		=	new Vector4( 0, 0, 0, 1.0f );
	    	}
	    	voffset	+=	count;
		}
		dst.tangents						=	values;
	}


	exist	=	(src.uv != null)	&& (0 < src.uv.Length);
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.uv != null)	&& (0 < mesh.uv.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector2[]	values	=	new Vector2[offset];
		
		for( int j=0; j<(1 + meshes.Length); ++j )
		{
			Mesh	mesh	=	j==0	?	src	:	meshes[j-1];
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.uv == null) || (0 >= mesh.uv.Length) ? 0 : mesh.uv.Length;
			System.Array.Copy( mesh.uv, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector2( 0, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.uv								=	values;
	}

	exist	=	(src.uv2 != null)	&& (0 < src.uv2.Length);
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.uv2 != null)	&& (0 < mesh.uv2.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector2[]	values	=	new Vector2[offset];
		
		for( int j=0; j<(1 + meshes.Length); ++j )
		{
			Mesh	mesh	=	j==0	?	src	:	meshes[j-1];
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.uv2 == null) || (0 >= mesh.uv2.Length) ? 0 : mesh.uv2.Length;
			System.Array.Copy( mesh.uv2, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector2( 0, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.uv2							=	values;
	}

	exist	=	(src.colors != null)	&& (0 < src.colors.Length);
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.colors != null)	&& (0 < mesh.colors.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Color[]		values	=	new Color[offset];
		
		for( int j=0; j<(1 + meshes.Length); ++j )
		{
			Mesh	mesh	=	j==0	?	src	:	meshes[j-1];
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.colors == null) || (0 >= mesh.colors.Length) ? 0 : mesh.colors.Length;
			System.Array.Copy( mesh.colors, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	// Missing colors are padded with opaque black.
	        	values[voffset + i]		=	new Color( 0, 0, 0, 1 );
	    	}
	    	voffset	+=	count;
		}
		dst.colors							=	values;
	}
	
	
	{
		// Bindposes are concatenated in the same mesh order without padding. Each mesh's bones
		// therefore occupy a contiguous block that starts at the sum of the bindpose counts before
		// it.
		int bonecount	=
			((src.bindposes == null) || (0 >= src.bindposes.Length) ? 0 : src.bindposes.Length)
		;
		foreach( Mesh mesh in meshes )
		{
	    	bonecount	+=	(mesh.bindposes == null) || (0 >= mesh.bindposes.Length) ? 0 : mesh.bindposes.Length;
		}

		if( 0 < bonecount )
		{
	    	int			boffset	=	0;
	    	//配列作成
	    	Matrix4x4[]	values	=	new Matrix4x4[bonecount];

			for( int j=0; j<(1 + meshes.Length); ++j )
			{
					Mesh	mesh	=	j==0	?	src	:	meshes[j-1];
					int		bcount	=	
						(mesh.bindposes == null) || (0 >= mesh.bindposes.Length) ? 0 : mesh.bindposes.Length;
				System.Array.Copy( mesh.bindposes, 0, values, boffset, bcount );
				boffset	+=	bcount;
			}
			dst.bindposes						=	values;
		}

		exist	=	(src.boneWeights != null)	&& (0 < src.boneWeights.Length);
		foreach( Mesh mesh in meshes ){ exist	|=	(mesh.boneWeights != null)	&& (0 < mesh.boneWeights.Length); }
		if( exist ) {
	    	//合計頂点数取得
	    	int			voffset	=	0;
			// boffset tracks where the current mesh's bindposes start in the merged array. It
			// advances by bindpose count, not by vertex count.
			int			boffset	=	0;
	    	//配列作成
	    	BoneWeight[]values	=	new BoneWeight[offset];
		
			for( int j=0; j<(1 + meshes.Length); ++j )
			{
				Mesh	mesh	=	j==0	?	src	:	meshes[j-1];

				int		bcount	=	
						(mesh.bindposes == null) || (0 >= mesh.bindposes.Length) ? 0 : mesh.bindposes.Length;
				int		vcount	=	mesh.vertexCount;
				int		wcount	=	(mesh.boneWeights == null) || (0 >= mesh.boneWeights.Length) ? 0 : mesh.boneWeights.Length;

				for( int i=0; i<wcount; ++i )
				{
					BoneWeight	bw	=	mesh.boneWeights[i];
					// Bone indices are shifted into the merged bindpose array. Example: if src has
					// 3 bindposes, the first extra mesh's boneIndex0 = 1 becomes 4. BoneWeight is
					// a struct, so bw is a modified copy and the source weights are left
					// unchanged.
					bw.boneIndex0	+=	boffset;
					bw.boneIndex1	+=	boffset;
					bw.boneIndex2	+=	boffset;
					bw.boneIndex3	+=	boffset;
					values[voffset + i]	=	bw;
				}
	    		for( int i=wcount; i<vcount; ++i )
	    		{
		        	// Vertices without weights get a default BoneWeight, with every index 0 and
		        	// every weight 0.
		        	values[voffset + i]		=	new BoneWeight();
	    		}
	    		voffset	+=	vcount;
				boffset	+=	bcount;
			}
			dst.boneWeights						=	values;
		}
	}
	//サブメッシュ数取得
	dst.subMeshCount	=	src.subMeshCount;
	//トライアングル配列取得
	for( int i=0; i<src.subMeshCount; ++i )
	{
	    // For each src submesh, only the index ranges named by patchworks with a matching submesh
	    // are kept, concatenated in patchworks order. Src vertices outside those ranges stay in
	    // the vertex arrays but are no longer referenced.
	    List<int>	triangles	=	new List<int>();
	    int[]		indices		=	src.GetTriangles(i);
	    foreach( MeshPatchworkInfo patchwork in patchworks )
	    {
			if( patchwork.submesh == i )
			{
		    	for( int j=0; j<patchwork.indexcount; ++j )
		    	{
			    	// startindex and indexcount are positions in src's index list for submesh i,
			    	// not vertex numbers.
			    	triangles.Add( indices[patchwork.startindex + j] );
		    	}
	    	}
		}
		// Extra meshes go only into submesh 0, with all of their submeshes flattened together
		// through mesh.triangles.
		if( 0 == i )
		{
			int		v	=	src.vertexCount;
			foreach( Mesh mesh in meshes )
			{
				int		count	=	mesh.vertexCount;
				foreach( int index in mesh.triangles )
				{
					// v is the running vertex base that matches the layout above. Example: with
					// src at 100 vertices and a first extra mesh of 40, that mesh's index 5
					// becomes 105 and the second mesh's index 0 becomes 140.
					triangles.Add( index + v );
				}
				v	+=	count;
			}
		}

	    dst.SetTriangles( triangles.ToArray(), i );
	}
	dst.bounds		=	src.bounds;
	dst.RecalculateBounds();

	dst.Optimize();
	return;
}




/// <summary>
/// Merges meshes that have bindposes, expecting compositeMaterialVertexMeshCount parts first, then
/// compositeMaterialNormalmapMeshCount parts, then any other meshes. The two counted groups are
/// packed two meshes per submesh, while each remaining mesh keeps its own submesh split.
/// </summary>
public static void CopyMeshWithCompositeMaterial_BindMesh(
	Mesh		dst,
	Mesh[]		meshes,	//bindpose持ち、bonenameとboneindexで順序管理されたメッシュ
	int			compositeMaterialVertexMeshCount,
	int			compositeMaterialNormalmapMeshCount
) {

    //合計頂点数取得
    int			offset	=	0;
    foreach( Mesh mesh in meshes )
    {	offset	+=	mesh.vertexCount;	}

	
	// There is no base mesh here: every mesh in meshes, counted or not, contributes vertices in
	// array order.
	bool	exist	=	false;
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.vertices != null)	&& (0 < mesh.vertices.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector3[]	values	=	new Vector3[offset];
		
		foreach( Mesh mesh in meshes )
		{
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.vertices == null) || (0 >= mesh.vertices.Length) ? 0 : mesh.vertices.Length;
			System.Array.Copy( mesh.vertices, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector3( 0, 0, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.vertices						=	values;
	}

	exist	=	false;
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.normals != null)	&& (0 < mesh.normals.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector3[]	values	=	new Vector3[offset];
		foreach( Mesh mesh in meshes )
		{
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.normals == null) || (0 >= mesh.normals.Length) ? 0 : mesh.normals.Length;
			System.Array.Copy( mesh.normals, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector3( 0, 1, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.normals							=	values;
	}

	exist	=	false;
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.tangents != null)	&& (0 < mesh.tangents.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector4[]	values	=	new Vector4[offset];
		foreach( Mesh mesh in meshes )
		{
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.tangents == null) || (0 >= mesh.tangents.Length) ? 0 : mesh.tangents.Length;
			System.Array.Copy( mesh.tangents, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector4( 0, 0, 0, 1.0f );
	    	}
	    	voffset	+=	count;
		}
		dst.tangents						=	values;
	}


	exist	=	false;
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.uv != null)	&& (0 < mesh.uv.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector2[]	values	=	new Vector2[offset];
		foreach( Mesh mesh in meshes )
		{
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.uv == null) || (0 >= mesh.uv.Length) ? 0 : mesh.uv.Length;
			System.Array.Copy( mesh.uv, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector2( 0, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.uv								=	values;
	}

	exist	=	false;
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.uv2 != null)	&& (0 < mesh.uv2.Length); }
	if( exist ) {
	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Vector2[]	values	=	new Vector2[offset];
		foreach( Mesh mesh in meshes )
		{
        	int		count	=	mesh.vertexCount;
        	int		len		=	(mesh.uv2 == null) || (0 >= mesh.uv2.Length) ? 0 : mesh.uv2.Length;
			System.Array.Copy( mesh.uv2, 0, values, voffset, len );
	    	for( int i=len; i<count; ++i )
	    	{
	        	values[voffset + i]		=	new Vector2( 0, 0 );
	    	}
	    	voffset	+=	count;
		}
		dst.uv2							=	values;
	}

	exist	=	false;
	foreach( Mesh mesh in meshes ){ exist	|=	(mesh.colors != null)	&& (0 < mesh.colors.Length); }
	if( exist ) {

	    //合計頂点数取得
	    int			voffset	=	0;
	    //配列作成
	    Color[]		values	=	new Color[offset];

		// Blue is overwritten with the mesh's index parity (0 for even, 1 for odd) on every
		// vertex, padded ones included, so the two meshes sharing a packed submesh differ in blue.
		// Parity counts from the start of meshes. With compositeMaterialVertexMeshCount = 3, the
		// first mesh of the second group is index 3 and gets blue 1.
		for( int i=0; i<meshes.Length; ++i )
		{
        	int		count	=	meshes[i].vertexCount;
        	int		len		=	(meshes[i].colors == null) || (0 >= meshes[i].colors.Length) ? 0 : meshes[i].colors.Length;

			int		m	=	i%2;
	    	for( int j=0; j<len; ++j )
	    	{
				Color value	=	meshes[i].colors[j];
				value.b		=	m;
	        	values[voffset + j]		=	value;
	    	}

	    	for( int j=len; j<count; ++j )
	    	{
	        	// Missing colors become black, with blue set to the parity and alpha 1.
	        	values[voffset + j]		=	new Color( 0, 0, m, 1 );
	    	}
	    	voffset	+=	count;
		}
		dst.colors							=	values;
	}
	
	
	{
		// Bindposes and bone weights are merged as in PartialCopyMesh, without a base mesh. Bone
		// indices shift by the number of bindposes in earlier meshes.
		int bonecount	=	0;
		foreach( Mesh mesh in meshes )
		{
	    	bonecount	+=	(mesh.bindposes == null) || (0 >= mesh.bindposes.Length) ? 0 : mesh.bindposes.Length;
		}

		if( 0 < bonecount )
		{
	    	int			boffset	=	0;
	    	//配列作成
	    	Matrix4x4[]	values	=	new Matrix4x4[bonecount];

			foreach( Mesh mesh in meshes )
			{
				int		bcount	=	
						(mesh.bindposes == null) || (0 >= mesh.bindposes.Length) ? 0 : mesh.bindposes.Length;
				System.Array.Copy( mesh.bindposes, 0, values, boffset, bcount );
				boffset	+=	bcount;
			}
			dst.bindposes						=	values;
		}

		exist	=	false;
		foreach( Mesh mesh in meshes ){ exist	|=	(mesh.boneWeights != null)	&& (0 < mesh.boneWeights.Length); }
		if( exist ) {
	    	//合計頂点数取得
	    	int			voffset	=	0;
			int			boffset	=	0;
	    	//配列作成
	    	BoneWeight[]values	=	new BoneWeight[offset];

			foreach( Mesh mesh in meshes )
			{

				int		bcount	=	
						(mesh.bindposes == null) || (0 >= mesh.bindposes.Length) ? 0 : mesh.bindposes.Length;
				int		vcount	=	mesh.vertexCount;
				int		wcount	=	(mesh.boneWeights == null) || (0 >= mesh.boneWeights.Length) ? 0 : mesh.boneWeights.Length;

				for( int i=0; i<wcount; ++i )
				{
					BoneWeight	bw	=	mesh.boneWeights[i];
					bw.boneIndex0	+=	boffset;
					bw.boneIndex1	+=	boffset;
					bw.boneIndex2	+=	boffset;
					bw.boneIndex3	+=	boffset;
					values[voffset + i]	=	bw;
				}
	    		for( int i=wcount; i<vcount; ++i )
	    		{
		        	values[voffset + i]		=	new BoneWeight();
	    		}
	    		voffset	+=	vcount;
				boffset	+=	bcount;
			}
			dst.boneWeights						=	values;
		}
	}

	//マテリアル構成はタイプ毎に２マテリアル＋１ブーが１セットだったのが、
	//同じマテリアル同士でブー使いをせずに２サブメッシュで分けるように
	//変更したので、計算方法が変わっている。
	int		submeshcount	=	(	(compositeMaterialVertexMeshCount+1)/2 + (compositeMaterialNormalmapMeshCount+1)/2 );
	// Each counted group needs ceil(count/2) submeshes, written as (count+1)/2, and every mesh
	// after both groups adds its own submesh count. Example: groups of 5 and 2 plus one extra mesh
	// with 3 submeshes give 3 + 1 + 3 = 7.
	for( int j=compositeMaterialVertexMeshCount + compositeMaterialNormalmapMeshCount; j<meshes.Length; ++j )
	{
		submeshcount	+=	meshes[j].subMeshCount;
	}
	//サブメッシュ数取得
	dst.subMeshCount	=	submeshcount;
	//トライアングル配列取得

	{
		// vertexcount is the running vertex base and meshindex is the next mesh to consume. Both
		// advance in the same array order used for the vertex arrays, so each buffer's shifted
		// indices land on that mesh's own vertices.
		int		vertexcount		=	0;
		int		subindex		=	0;
		int		meshindex		=	0;
		// For whole pairs, meshes meshindex and meshindex+1 share one submesh. The second mesh's
		// indices are shifted by the first mesh's vertex count on top of the base. Example: with
		// base 0 and a first mesh of 30 vertices, the second mesh's index 0 becomes 30.
		for( int i=0; i<(compositeMaterialVertexMeshCount/2); ++i )
		{
			int[]	indices0	=	meshes[ meshindex   ].triangles;
			int		vcount0		=	meshes[ meshindex++ ].vertexCount;
			int		num0		=	indices0.Length;

			int[]	indices1	=	meshes[ meshindex   ].triangles;
			int		vcount1		=	meshes[ meshindex++ ].vertexCount;
			int		num1		=	indices1.Length;

			int[]	buffer		=	new int[num0+num1];
			for( int n=0; n<num0; ++n )
			{
				buffer[n]		=	indices0[n] + vertexcount;
			}
			vertexcount	+=	vcount0;
			for( int n=0; n<num1; ++n )
			{
				buffer[num0+n]	=	indices1[n] + vertexcount;
			}
			vertexcount	+=	vcount1;
	    	dst.SetTriangles( buffer, subindex++ );
		}
		{
			// This loop runs once when the count is odd and not at all when it is even. It places
			// the leftover mesh alone in its own submesh.
			for( int i=(compositeMaterialVertexMeshCount/2); i<((compositeMaterialVertexMeshCount+1)/2); ++i )
			{
				int[]	indices0	=	meshes[ meshindex   ].triangles;
				int		vcount0		=	meshes[ meshindex++ ].vertexCount;
				int		num0		=	indices0.Length;

				int[]	buffer			=	new int[num0];
				for( int n=0; n<num0; ++n )
				{	buffer[n]			=	indices0[n] + vertexcount;	}

				vertexcount	+=	vcount0;
	    		dst.SetTriangles( buffer, subindex++ );
			}
		}

		{
			// The second group is paired the same way, continuing from the vertex base and submesh
			// index that the first group reached.
			for( int i=0; i<(compositeMaterialNormalmapMeshCount/2); ++i )
			{
				int[]	indices0	=	meshes[ meshindex   ].triangles;
				int		vcount0		=	meshes[ meshindex++ ].vertexCount;
				int		num0		=	indices0.Length;

				int[]	indices1	=	meshes[ meshindex   ].triangles;
				int		vcount1		=	meshes[ meshindex++ ].vertexCount;
				int		num1		=	indices1.Length;

				int[]	buffer		=	new int[num0+num1];
	    		for( int n=0; n<num0; ++n )
	    		{
					buffer[n]		=	indices0[n] + vertexcount;
	    		}
				vertexcount	+=	vcount0;
	    		for( int n=0; n<num1; ++n )
	    		{
					buffer[num0+n]	=	indices1[n] + vertexcount;
	    		}
				vertexcount	+=	vcount1;
	    		dst.SetTriangles( buffer, subindex++ );
			}

		}

		{
			// When the second group's count is odd, its leftover mesh gets its own submesh, as in
			// the first group.
			for( int i=(compositeMaterialNormalmapMeshCount/2); i<((compositeMaterialNormalmapMeshCount+1)/2); ++i )
			{
				int[]	indices0	=	meshes[ meshindex   ].triangles;
				int		vcount0		=	meshes[ meshindex++ ].vertexCount;
				int		num0		=	indices0.Length;

				int[]	buffer		=	new int[num0];
	    		for( int n=0; n<num0; ++n )
	    		{
					buffer[n]		=	indices0[n] + vertexcount;
	    		}
				vertexcount	+=	vcount0;
	    		dst.SetTriangles( buffer, subindex++ );
			}

		}

		// Remaining meshes keep their submesh split. All submeshes of one mesh share the same
		// base, and the base advances past that mesh only after its last submesh.
		for( int k=(compositeMaterialVertexMeshCount+compositeMaterialNormalmapMeshCount); k<meshes.Length; ++k )
		{
	    	// voffset holds this mesh's vertex count, which is added to the base after its
	    	// submeshes.
	    	int	voffset	=	meshes[k].vertexCount;

			int	n		=	meshes[k].subMeshCount;
			for( int i=0; i<n; ++i )
			{
	    		int[]	indices	=	meshes[k].GetTriangles(i);
	    		int[]	work	=	indices.Clone() as int[]; 
				for( int j=0; j<work.Length; ++j )
				{	work[j]		+=	vertexcount;	}

	    		dst.SetTriangles( work, subindex++ );
			}
			vertexcount			+=	voffset;
		}
		// No bounds are copied in this method; RecalculateBounds derives them from the merged
		// vertices.
		dst.RecalculateBounds();
		dst.Optimize();
	}
	return;
}






/// <summary>
/// Rebuilds src through VertexBuilder into one submesh that holds the first compositeMaterialCount
/// entries of materiallist, plus one submesh for each remaining entry. Each entry's new index range
/// is written back into materiallist, and vertex colors encode which of the first composite
/// materials a vertex belongs to.
/// </summary>
public static void CopyMeshWithCompositeMaterial(
	Mesh							dst,
	Mesh							src,
	List<MaterialIndex>				materiallist,
	int								compositeMaterialCount
){
	Vector3[]		vertices	=	(src.vertices == null)		|| (0 >= src.vertices.Length)		? null : src.vertices    .Clone() as Vector3[];
	Vector3[]		normals		=	(src.normals == null)		|| (0 >= src.normals.Length)		? null : src.normals     .Clone() as Vector3[];
	Vector4[]		tangets		=	(src.tangents == null)		|| (0 >= src.tangents.Length)		? null : src.tangents    .Clone() as Vector4[];
	Vector2[]		uvs			=	(src.uv == null)			|| (0 >= src.uv.Length)				? null : src.uv          .Clone() as Vector2[];
	Vector2[]		uv2s		=	(src.uv2 == null)			|| (0 >= src.uv2.Length)			? null : src.uv2         .Clone() as Vector2[];
	Color[]			colors		=	(src.colors == null)		|| (0 >= src.colors.Length)			? null : src.colors      .Clone() as Color[];
	Matrix4x4[]		bindposes	=	(src.bindposes == null)		|| (0 >= src.bindposes.Length)		? null : src.bindposes   .Clone() as Matrix4x4[];

	BoneWeight[]	weights	=	null;
	// Bone weights are cut to two influences and renormalized so that weight0 + weight1 = 1.
	// Example: weights 0.6, 0.2, 0.2, 0 become 0.75, 0.25, 0, 0. Bone indices are kept.
	if(	(src.boneWeights != null) && (0 < src.boneWeights.Length)
	){
		BoneWeight[]	srcval	=	src.boneWeights;
		BoneWeight[]	dstval	=	new BoneWeight[srcval.Length];
		for( int i=0; i<dstval.Length; ++i )
		{
			dstval[i]	=	srcval[i];
			float		sum	=	srcval[i].weight0 + srcval[i].weight1;
			dstval[i].weight0	=	srcval[i].weight0 / sum;
			dstval[i].weight1	=	srcval[i].weight1 / sum;
			dstval[i].weight2	=	0.0f;
			dstval[i].weight3	=	0.0f;
		}
		weights	=	dstval;
	}

	// Colors are resized to the vertex count. Existing colors are kept up to the shorter length,
	// and missing ones become opaque white.
	Color[]	cset	=	new Color[vertices.Length];
	int	copyCount	=	0;
	if( colors != null )
	{
		copyCount	=	Mathf.Min( colors.Length, vertices.Length );
	}
	for( int i=0; i<copyCount; ++i )
	{	cset[i]	=	colors[i];}
	for( int i=copyCount; i<vertices.Length; ++i )
	{	cset[i]	=	new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	}
	colors	=	cset;
	
	VertexBuilder	builder	=	new VertexBuilder();
	builder.Rebuild( src, null, null, null,
										vertices, normals, tangets, uvs, uv2s, colors, weights );

	// Vertex data comes from the builder's outputs, not from src, so triangle indices must refer
	// to builder vertices. dstSubmesh, indexed by each materiallist submesh entry's index, holds
	// such indices and is used directly as a triangle list.
	dst.vertices		=	builder.dstVertices;
	dst.normals			=	builder.dstNormals;
	dst.tangents		=	builder.dstTangents;
	dst.uv				=	builder.dstUv1;
	dst.uv2				=	builder.dstUv2;
	dst.boneWeights		=	builder.dstWeights;
	// Bindposes come from src unchanged, because bone indices were not remapped.
	dst.bindposes		=	bindposes;

	dst.bounds			=	src.bounds;
	// Example: 6 materials with compositeMaterialCount 3 give 1 + 6 - 3 = 4 submeshes, with the
	// three composites merged into submesh 0.
	dst.subMeshCount	=	1 + materiallist.Count - compositeMaterialCount;

	List<int>	triangles	=	new List<int>();
	for( int i=0; i<compositeMaterialCount; ++i )
	{
		// type is capped at 4 and encoded in red and green as (type%2, type/2). Material 0 gives
		// (0,0), 1 gives (1,0), 2 gives (0,1) and 3 gives (1,1); 4 and later all give (0,2)
		// through integer division. A vertex used by several composite materials keeps the last
		// color written.
		int	type	=	Mathf.Min( i, 4 );
		for( int j=0; j<materiallist[i].submesh.Count; ++j )
		{
			// startindex and indexcount record where this submesh's indices now sit inside dst
			// submesh 0. triangles.Count before appending marks the start.
			materiallist[i].submesh[j].startindex	=	triangles.Count;
			int		submeshindex	=	materiallist[i].submesh[j].index;
			int[]	uses			=	builder.dstSubmesh[  submeshindex ];
			for( int k=0; k<uses.Length; ++k )
			{
				builder.dstColors[ uses[k] ]	=	new Color( type%2, type/2, 0.0f, 1.0f );
				triangles.Add( uses[k] );
			}
			materiallist[i].submesh[j].indexcount	=	uses.Length;
		}
	}
	dst.SetTriangles( triangles.ToArray(), 0 );

	// Each remaining material gets submesh i+1. triangles is cleared first so startindex counts
	// from that submesh's own start, and these vertices are not recolored.
	for( int i=0; i<(materiallist.Count - compositeMaterialCount); ++i )
	{
		int	type	=	0;
		triangles.Clear();
		for( int j=0; j<materiallist[compositeMaterialCount+i].submesh.Count; ++j )
		{
			materiallist[compositeMaterialCount+i].submesh[j].startindex	=	triangles.Count;
			int		submeshindex	=	materiallist[compositeMaterialCount+i].submesh[j].index;
			int[]	uses			=	builder.dstSubmesh[  submeshindex ];
			for( int k=0; k<uses.Length; ++k )
			{
				triangles.Add( uses[k] );
			}
			materiallist[compositeMaterialCount+i].submesh[j].indexcount	=	uses.Length;
		}
		dst.SetTriangles( triangles.ToArray(), i+1 );
	}
	// Colors are assigned last because the composite loop above writes them into
	// builder.dstColors.
	dst.colors			=	builder.dstColors;

	dst.RecalculateBounds();
	dst.Optimize();
	return;
}




/// <summary>
/// Splits src into two meshes using two VertexBuilder passes that put "CharacterBody" in swapped
/// argument positions. dst receives the first pass. The second pass goes into a new mesh, which is
/// returned when it has any submeshes; otherwise the method returns null. Each result collapses its
/// builder submeshes into one submesh and stores a code in red and green vertex color.
/// </summary>
public static Mesh CopyMeshWithCompositeMaterial_SeparateCharacterBody(
	Mesh			dst,
	Mesh			src,
	Material[]		srcmaterials
){
	Vector3[]		vertices	=	(src.vertices == null)		|| (0 >= src.vertices.Length)		? null : src.vertices    .Clone() as Vector3[];
	Vector3[]		normals		=	(src.normals == null)		|| (0 >= src.normals.Length)		? null : src.normals     .Clone() as Vector3[];
	Vector4[]		tangets		=	(src.tangents == null)		|| (0 >= src.tangents.Length)		? null : src.tangents    .Clone() as Vector4[];
	Vector2[]		uvs			=	(src.uv == null)			|| (0 >= src.uv.Length)				? null : src.uv          .Clone() as Vector2[];
	Vector2[]		uv2s		=	(src.uv2 == null)			|| (0 >= src.uv2.Length)			? null : src.uv2         .Clone() as Vector2[];
	Color[]			colors		=	(src.colors == null)		|| (0 >= src.colors.Length)			? null : src.colors      .Clone() as Color[];
	Matrix4x4[]		bindposes	=	(src.bindposes == null)		|| (0 >= src.bindposes.Length)		? null : src.bindposes   .Clone() as Matrix4x4[];

	// Uses the same two-influence renormalization as CopyMeshWithCompositeMaterial.
	BoneWeight[]	weights	=	null;
	if(	(src.boneWeights != null) && (0 < src.boneWeights.Length)
	){
		BoneWeight[]	srcval	=	src.boneWeights;
		BoneWeight[]	dstval	=	new BoneWeight[srcval.Length];
		for( int i=0; i<dstval.Length; ++i )
		{
			dstval[i]	=	srcval[i];
			float		sum	=	srcval[i].weight0 + srcval[i].weight1;
			dstval[i].weight0	=	srcval[i].weight0 / sum;
			dstval[i].weight1	=	srcval[i].weight1 / sum;
			dstval[i].weight2	=	0.0f;
			dstval[i].weight3	=	0.0f;
		}
		weights	=	dstval;
	}

	// Source colors are replaced by an all-zero array of the vertex count. The codes written below
	// then set the color of every vertex that a triangle references.
	colors		=	new Color[vertices.Length];

	VertexBuilder	builder	=	new VertexBuilder();
	builder.Rebuild( src, srcmaterials, null, "CharacterBody",
										vertices, normals, tangets, uvs, uv2s, colors, weights );

	dst.vertices		=	builder.dstVertices;
	dst.normals			=	builder.dstNormals;
	dst.tangents		=	builder.dstTangents;
	dst.uv				=	builder.dstUv1;
	dst.uv2				=	builder.dstUv2;
	dst.boneWeights		=	builder.dstWeights;
	dst.bindposes		=	bindposes;

	dst.bounds			=	src.bounds;

	List<int>	triangles	=	new List<int>();
	triangles.Clear();
	// In the first pass, the code comes from the builder submesh position: 0 gives (0,0), 1 gives
	// (1,0), 2 gives (0,1), 3 gives (1,1), and 4 or more gives (0,2).
	for( int i=0; i<builder.dstSubmesh.Length; ++i )
	{
		int	type	=	Mathf.Min( i, 4 );
		int[]	uses			=	builder.dstSubmesh[  i ];
		for( int k=0; k<uses.Length; ++k )
		{
			builder.dstColors[ uses[k] ]	=	new Color( type%2, type/2, 0.0f, 1.0f );
			triangles.Add( uses[k] );
		}
	}
	dst.colors			=	builder.dstColors;
	// All builder submeshes are merged into submesh 0, in builder order.
	dst.subMeshCount	=	1;
	dst.SetTriangles( triangles.ToArray(), 0 );

	dst.RecalculateBounds();
	dst.Optimize();


	//残りのデータを作成
	builder	=	new VertexBuilder();
	builder.Rebuild( src, srcmaterials, "CharacterBody", null,
										vertices, normals, tangets, uvs, uv2s, colors, weights );
	
	// Zero submeshes from the second pass means there is nothing left to keep. In that case only
	// dst is filled and null is returned.
	if( 0 < builder.dstSubmesh.Length )
	{
		Mesh dst2			=	new Mesh();
		dst2.vertices		=	builder.dstVertices;
		dst2.normals		=	builder.dstNormals;
		dst2.tangents		=	builder.dstTangents;
		dst2.uv				=	builder.dstUv1;
		dst2.uv2			=	builder.dstUv2;
		dst2.boneWeights	=	builder.dstWeights;
		dst2.bindposes		=	bindposes;

		dst2.bounds			=	src.bounds;

		triangles.Clear();
		for( int i=0; i<builder.dstSubmesh.Length; ++i )
		{
			// dstSubmeshRevMap maps a builder submesh back to its srcmaterials index. The code is
			// read from that material's name after removing as many leading characters as
			// "CharacterBody" has. Example: "CharacterBody3" leaves "3", giving type 3 and color
			// (1,1). "CharacterBody" or a shorter name leaves an empty string and falls back to 0,
			// and a non-numeric remainder also gives 0.
			int	index		=	builder.dstSubmeshRevMap[i];
			string	val		=	srcmaterials[index].name.Length < "CharacterBody".Length ? "" : srcmaterials[index].name.Substring( "CharacterBody".Length );

			int	type;
			if( !int.TryParse( val, out type ) )
			{	type	=	0;	}

			// Parsed values above 4 are capped, so "CharacterBody7" is coded the same as 4, as
			// (0,2).
			type	=	Mathf.Min( type, 4 );
			int[]	uses			=	builder.dstSubmesh[  i ];
			for( int k=0; k<uses.Length; ++k )
			{
				builder.dstColors[ uses[k] ]	=	new Color( type%2, type/2, 0.0f, 1.0f );
				triangles.Add( uses[k] );
			}
		}
		dst2.colors			=	builder.dstColors;
		dst2.subMeshCount	=	1;
		dst2.SetTriangles( triangles.ToArray(), 0 );

		dst2.RecalculateBounds();
		dst2.Optimize();
		return dst2;
	}

	return null;
}



}
