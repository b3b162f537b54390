/*
 * Slides a set of objects vertically from their starting positions, following a spring that moves
 * the offset from 0 toward 1024. The task stays alive until the spring snaps, and Close puts every
 * object back.
 */
using UnityEngine;

public class WaitingAnimationTopPan : WaitingAnimationTask {
    private GameObject[] m_Objects;
    private Vector3[] m_DefPos;
    private float m_Dir;
    private float m_Pos;
    //減衰型現在位置計算用バネ

    private PositionSpring m_PageSpring = new PositionSpring();

    public WaitingAnimationTopPan(GameObject[] objs, float dir) {
        this.m_Objects = objs;
        this.m_Dir = dir;
        this.m_Pos = 0f;
        // Start positions are captured once here, so each frame offsets from them and Close
        // restores them.
        this.m_DefPos = new Vector3[this.m_Objects.Length];
        for (int i = 0; i < this.m_Objects.Length; i++) {
            this.m_DefPos[i] = this.m_Objects[i].transform.localPosition;
        }
        this.m_PageSpring.SetKV(64f, 16f, 0f, 128f);
    }

    public override void DoUpdate(float dt) {
        // The spring moves m_Pos from 0 toward 1024, using the constants set in the constructor.
        this.m_Pos = this.m_PageSpring.Update(1024f, this.m_Pos, dt, false);
        for (int i = 0; i < this.m_Objects.Length; i++) {
            Vector3 defpos = this.m_DefPos[i];
            // The vertical offset is m_Pos times m_Dir. For example, an m_Pos of 512 with a dir of
            // 1 raises y by 512.
            defpos.y += this.m_Pos * this.m_Dir;
            this.m_Objects[i].transform.localPosition = defpos;
        }
    }

    /// <summary>
    /// The task ends once the spring snaps, or at once when there are no objects.
    /// </summary>
    public override bool IsAlive() {
        return !this.m_PageSpring.Snapped && 0 < this.m_Objects.Length;
    }

    public override void Close() {
        for (int i = 0; i < this.m_Objects.Length; i++) {
            this.m_Objects[i].transform.localPosition = this.m_DefPos[i];
        }
    }
}
