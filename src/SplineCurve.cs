using UnityEngine;

[System.Serializable]
public class SplineCurve
{
	/// <summary>
	/// Control points; the curve passes through each one at integer t equal to its index.
	/// </summary>
	private Vector3[]	m_Positions;
	private bool		m_Dirty;
	
	// Temporary vectors for calculating the tables
	private Vector3[]	m_Table;
	private Vector3[]	m_Tmp;
	
	private Vector3[]	m_dTable1;	// m_Table[i+1]-m_Table[i]
	private Vector3[]	m_dTable2;	// 3 * m_Table	
	private Vector3[]	m_dTable3;	// m_Positions[i+1]-m_Positions[i]
	private Vector3[]	m_dTable4;	// m_Positions[i+1]-m_Positions[i]-2*m_Table[i]-m_Table[i+1]
	private Vector3[]	m_dTable5;	// m_Positions[i]
	
	/// <summary>
	/// Stays true after any change until Value next rebuilds the tables, so callers can poll it to
	/// decide whether to resample.
	/// </summary>
	public bool Dirty{
		get {return m_Dirty;}
	}
	
	public int Count{
		get {return m_Positions != null ? m_Positions.Length : 0;}
		
		set {
			// Reallocates only when the size changes, so setting the same count every frame keeps
			// the curve clean; a new array starts zeroed and must be refilled.
			if(m_Positions == null || m_Positions.Length != value)
			{
				m_Positions	= new Vector3[value];
				m_Dirty		= true;
			}
		}
	}
		
	public Vector3 this[int index]{
		get {return m_Positions[index];}
		set {
			// Writing an unchanged position leaves the curve clean.
			if(m_Positions[index] != value)
			{
				m_Positions[index]	= value;
				m_Dirty				= true;
			}
		}
	}
	
	private void Update()
	{
		if(m_Positions == null)
			return;
		if(m_Positions.Length == 0)
			return;
		
		// Initialize the arrays if there were none or if the length has changed
		int length = m_Positions.Length;
		if(m_Table == null || length != m_Table.Length)
		{
			m_Table		= new Vector3[length];
			m_Tmp		= new Vector3[length];

			m_dTable1	= new Vector3[length - 1];
			m_dTable2	= new Vector3[length - 1];
			m_dTable3	= new Vector3[length - 1];
			m_dTable4	= new Vector3[length - 1];
			m_dTable5	= new Vector3[length - 1];
		}

		// No need to compute table values for one or two vertices
		// the regular interpolation will be triggered
		m_Table[0] = Vector3.zero;	
		// Zero end terms give natural ends. With two points every table becomes linear: d1 = d2 =
		// 0 and d4 = P1 - P0.
		m_Table[length - 1] = Vector3.zero;	
		if(2 < length)
		{
			// Calculate m_Tmp initial values.
			for(int t = 0; t < length - 1; ++t)
			{
				m_Tmp[t + 1] = m_Positions[t + 1] - m_Positions[t];
			}

			m_Table[1] = m_Tmp[2] - m_Tmp[1];
			// Forward elimination of a 1-4-1 tridiagonal system: m_Tmp holds the running diagonal,
			// weight its reciprocal.
			m_Tmp[1] = new Vector3(4.0f, 4.0f, 4.0f);
			
			for (int i = 1; i < length - 2; ++i)
			{
				Vector3 weight = new Vector3(1.0f/m_Tmp[i].x, 1.0f/m_Tmp[i].y, 1.0f/m_Tmp[i].z);
				// Compute m_Table[i+1]
				m_Table[i+1] = m_Tmp[i+2]-m_Tmp[i+1] - Vector3.Scale(m_Table[i], weight);
				// Compute m_Tmp[i+1]
				m_Tmp[i+1] = new Vector3(4.0f, 4.0f, 4.0f) - weight;
			}
		
			m_Table[length - 2] -= m_Table[length - 1];
			
			// Backwards iteration
			for(int t = length - 2; 0 < t; t-- )
			{
				m_Table[t] = Vector3.Scale(m_Table[t] - m_Table[t+1], new Vector3(1.0f/m_Tmp[t].x, 1.0f/m_Tmp[t].y, 1.0f/m_Tmp[t].z));
			}
		}
		
		// Precalculate the values needed for the actual interpolation
		for (int i = 0; i < length - 1; ++i)
		{
			m_dTable1[i]	= m_Table[i + 1] - m_Table[i];
			m_dTable2[i]	= m_Table[i] * 3.0f;
			m_dTable3[i]	= m_Positions[i + 1] - m_Positions[i];
			m_dTable4[i]	= m_Positions[i + 1] - m_Positions[i] - (m_Table[i] * 2.0f + m_Table[i+1]);
			m_dTable5[i]	= m_Positions[i];
		}
	}
	
	/// <summary>
	/// t in [0, m_Positions.Length-1]
	/// </summary>
	public Vector3 Value(float t)
	{
		if(m_Dirty)
		{
			Update();
			m_Dirty = false;
		}
		
		if(m_Positions == null || m_Positions.Length == 0)
			return Vector3.zero;
		
		if(m_Positions.Length == 1)
			return m_Positions[0];

		int length = m_Positions.Length;
		// Integer t ends the previous segment: t = 2.0 gives index 1 and percent 1, t = 2.3 gives
		// index 2 and percent 0.3. A t past the last point extrapolates the final segment.
		int index = Mathf.Min(Mathf.CeilToInt(t), length - 1);
		if(0 < index)
			index--;
		float percent = t - index;
		// Horner form of the segment cubic in percent.
		return ((m_dTable1[index] * percent + m_dTable2[index]) * percent + m_dTable4[index]) * percent + m_dTable5[index];	
	}
}
