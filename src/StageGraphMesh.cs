/*
 * An NGUI widget that draws a ribbon along a spline through the positions of a list of
 * GameObjects, shown only up to the fraction m_Value. OnUpdate copies each point into the curve in
 * local space and marks the widget changed when the curve or width changes. OnFill samples the
 * curve, builds a strip of quads and writes them out. The vertex, UV, alpha and index arrays are
 * reused until the point count changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StageGraphMesh : UIWidget
{
	[HideInInspector][SerializeField] private Texture mTexture;
	[HideInInspector][SerializeField] private Material mMat;
	[SerializeField][HideInInspector] Shader mShader;

	[HideInInspector][SerializeField] GameObject[] m_CurvePoints;
	[HideInInspector][SerializeField] float m_LineWidth = 20f;

	float m_Value = 1.0f;
	float m_CurveWidth;

	SplineCurve m_Curve = new SplineCurve();
	Vector3[]   m_vertex = new Vector3[0];
	Vector2[]   m_uv = new Vector2[0];
	float[]     m_alp = new float[0];
	int[]       m_index = new int[0];

	public override Texture mainTexture
	{
		get
		{
			return mTexture;
		}
		set
		{
			if (mTexture != value)
			{
				// Taken off the panel before the swap so the panel builds its draw call again.
				RemoveFromPanel();
				mTexture = value;
				MarkAsChanged();
			}
		}
	}
	public override Material material
	{
		get
		{
			return mMat;
		}
		set
		{
			if (mMat != value)
			{
				RemoveFromPanel();
				mMat = value;
				MarkAsChanged();
			}
		}
	}
	public override Shader shader
	{
		get
		{
			if (mMat != null)
			{
				return mMat.shader;
			}
			if (mShader == null)
			{
				// Used only when no material is set; found once, then kept.
				mShader = Shader.Find("Unlit/Transparent Colored");
			}
			return mShader;
		}
		set
		{
			if (mShader != value)
			{
				mShader = value;
				if (mMat == null)
				{
					MarkAsChanged();
				}
			}
		}
	}

	public void SetCurvePoints(GameObject[] curvePoints)
	{
		m_CurvePoints = curvePoints;
		MarkAsChanged();
	}

	public void SetValue(float f)
	{
		m_Value = f;
		MarkAsChanged();
	}

	protected override void OnUpdate()
	{
		forceVisible = true;

		if (m_CurvePoints != null && 0 < m_CurvePoints.Length)
		{
			m_Curve.Count = m_CurvePoints.Length;

			for (int i = 0; i < m_CurvePoints.Length; ++i)
			{
				if (m_CurvePoints[i] != null)
				{
					// A null point keeps its previous position in the curve.
					m_Curve[i] = transform.worldToLocalMatrix.MultiplyPoint(m_CurvePoints[i].transform.position);
				}
			}

			if (m_Curve.Dirty || m_CurveWidth != m_LineWidth) MarkAsChanged();
			m_CurveWidth = m_LineWidth;
		}

		base.OnUpdate();
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		float line_width = m_LineWidth;
		// V advances by 1 for every two widths of length; width 20 gives 1/40.
		if(line_width < 0.1f) line_width = 0.1f;

		float fUvScroll = 1.0f / (line_width * 2);

		int nCurvePointCnt = m_CurvePoints.Length;
		int subdivision = 7; // 分割数
		float demi = 1.0f / (subdivision);
		// The number of sample rows to show. Example: 3 points, m_Value 0.5: (2*7+1)*0.5 = 7.5, so
		// rows 0 to 7 are opaque and rows from 8 on are transparent.
		float curva = Mathf.Max(0.0f, Mathf.Min(m_Value, 1.0f)) * ((nCurvePointCnt - 1) * subdivision + 1);

		Vector3[] V;
		Vector2[] U;
		float[]   A;
		int[]     I;
		// Each segment owns subdivision+1 rows of two vertices, and each quad takes 4 indices.
		// With one point the expected size is 0, so the empty arrays are kept and nothing is
		// drawn.
		if (m_index.Length != (nCurvePointCnt - 1) * 4 * subdivision)
		{
			V = m_vertex = new Vector3[nCurvePointCnt * (subdivision + 1) * 2];
			U = m_uv = new Vector2[nCurvePointCnt * (subdivision + 1) * 2];
			A = m_alp = new float[nCurvePointCnt * (subdivision + 1) * 2];
			I = m_index = new int[(nCurvePointCnt - 1) * 4 * subdivision];

			int index = 0;
			for (int curve = 0; curve < nCurvePointCnt - 1 ; ++curve)
			{
				int curvebase = curve * ((subdivision + 1) * 2);
				for (int vert = 0; vert < subdivision; ++vert)
				{
					// Joins row vert to row vert+1, taking both sides of each row.
					I[index++] = curvebase + vert + vert + 1;
					I[index++] = curvebase + vert + vert + 3;
					I[index++] = curvebase + vert + vert + 2;
					I[index++] = curvebase + vert + vert + 0;
				}
			}
		}
		else
		{
			V = m_vertex;
			U = m_uv;
			A = m_alp;
			I = m_index;
		}

		float len = 0;
		Vector3 lp = m_Curve.Value(0.0f);
		for (int curve = 0; curve < nCurvePointCnt - 1 ; ++curve)
		{
			int curvebase = curve * ((subdivision + 1) * 2);
			int vertIndex = curve * subdivision;
			for (int vert = 0; vert <= subdivision; ++vert)
			{
				int index = curvebase + vert + vert;

				Vector3 p0 = m_Curve.Value(curve + vert * demi);
				// The heading is taken a tenth of a step ahead, flattened to XY, and turned into a
				// side vector of length line_width, so the ribbon is twice that wide.
				Vector3 p = m_Curve.Value(curve + (vert + 0.1f) * demi);
				Vector3 dir = p - p0;
				dir.z = 0;
				dir.Normalize();
				Vector3 n = Vector3.Cross(dir, new Vector3(0, 0, 1)) * line_width;

				V[index + 0] = p0 + n;
				V[index + 1] = p0 - n;

				// Arc length by chords. The first row of each segment lies on the last row of the
				// one before, so it adds nothing.
				len += (p0 - lp).magnitude;
				U[index + 0] = new Vector2(1, len * fUvScroll);
				U[index + 1] = new Vector2(0, len * fUvScroll);

				float alp;
				// vertIndex+vert is the row's index along the whole curve, so a quad between a
				// shown and a hidden row fades across.
				if (curva <= vertIndex + vert) alp = 0; else alp = 1;
				A[index + 0] = alp;
				A[index + 1] = alp;

				lp = p0;
			}
		}

		int len0 = verts.size;
		// Each index becomes its own output vertex, so no vertex is shared between quads; the
		// widget's finalAlpha scales every vertex alpha.
		verts.Resize(len0 + I.Length);
		uvs.Resize(len0 + I.Length);
		cols.Resize(len0 + I.Length);

		for (int i = 0, imax = I.Length; i < imax; ++i)
		{
			int idx = I[i];
			verts.buffer[len0 + i] = V[idx];
			uvs.buffer[len0 + i] = U[idx];
			Color c = color;
			c.a = finalAlpha * A[idx];
			cols.buffer[len0 + i] = c;
		}
	}
}
