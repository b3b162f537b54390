/*
 * Slides a set of objects sideways from their starting positions, following a spring that moves
 * the offset from 0 toward 640. The task stays alive until the spring snaps, and Close puts every
 * object back.
 */
using UnityEngine;

public class WaitingAnimationSidePan : WaitingAnimationTask {

	GameObject[]	m_Objects;
	Vector3[]		m_DefPos;
	float			m_Dir;

	float			m_Pos;
	PositionSpring	m_PageSpring = new PositionSpring();

	public WaitingAnimationSidePan(GameObject[] objs, float dir)
	{
		m_Objects = objs;
		m_Dir = dir;
		m_Pos = 0f;

		// Start positions are captured once here; each frame offsets from them, and Close restores
		// them.
		m_DefPos = new Vector3[ m_Objects.Length ];
		for (int i = 0; i < m_Objects.Length; i++)
		{
			m_DefPos[i] = m_Objects[i].transform.localPosition;
		}
		// パラメータは適当
        // ページ進行がバネで寄ってくるように/
		m_PageSpring.SetKV( 32f, 16f, 0f, 5f );
	}
	
	public override void DoUpdate(float dt)
	{
		m_Pos = m_PageSpring.Update( 640f, m_Pos, dt, false );
		for (int i = 0; i < m_Objects.Length; i++)
		{
			var defpos = m_DefPos[i];
			// The offset is m_Pos times m_Dir. For example, an m_Pos of 320 with a dir of -1 moves
			// x by -320.
			defpos.x = defpos.x + m_Pos * m_Dir;
			m_Objects[i].transform.localPosition = defpos;
		}
	}
	
	public override bool IsAlive()
	{
		// The task ends once the spring snaps, or at once when there are no objects.
		return ( ! m_PageSpring.Snapped ) && 0 < m_Objects.Length;
	}

	public override void Close()
	{
		for (int i = 0; i < m_Objects.Length; i++)
		{
			m_Objects[i].transform.localPosition = m_DefPos[i];
		}
	}

}
