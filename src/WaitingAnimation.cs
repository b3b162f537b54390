/*
 * Runs a screen blocker whose last instance is stored in a static field by Awake. Update advances
 * the queued WaitingAnimationTask objects, then closes and removes any that are no longer alive.
 * The cover stays active while tasks remain or while the connecting flag is set. The waiting
 * cursor fades toward full or zero alpha at 4 per second, and a one-shot callback fires when the
 * task list empties. SetConnecting, StartFade and EndFade set the connecting flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class WaitingAnimation : MonoBehaviour
{
    public delegate void OnFinishAnimation();


    [SerializeField]
    private UIWidget m_WaitingCursor;
    [SerializeField]
    private GameObject m_ScreenCover;

    private List<WaitingAnimationTask> m_Task = new List<WaitingAnimationTask>();
    private bool m_Connecting = false;
    private OnFinishAnimation m_Cb;

    public static WaitingAnimation instance;
    



    void Awake()
    {
        instance = this;

    }

    void Update ()
    {
        int preCount = m_Task.Count;
        float dt = Time.deltaTime;
        // Iterates backward so that RemoveAt does not skip the next task.
        for (int i = m_Task.Count - 1; 0 <= i; i--)
        {
            m_Task[i].DoUpdate(dt);
            if (!m_Task[i].IsAlive())
            {
                m_Task[i].Close();
                m_Task.RemoveAt(i);
            }
        }

		m_ScreenCover.SetActive(0 < m_Task.Count || m_Connecting);

        if (m_Connecting)
        {
            // At 4 alpha per second, a full fade takes 0.25 seconds.
            m_WaitingCursor.alpha = Mathf.Min(1f, m_WaitingCursor.alpha + dt * 4f);
        }
        else
        {
            m_WaitingCursor.alpha = Mathf.Max(0f, m_WaitingCursor.alpha - dt * 4f);
        }

        // The callback fires only when this frame takes the list from non-empty to empty, and it
        // is cleared after the call.
        if (0 < preCount && m_Task.Count == 0)
        {
            if (m_Cb != null)
            {
                m_Cb();
                m_Cb = null;
            }
        }
    }

    public void PushTask(WaitingAnimationTask task)
    {
        m_Task.Add(task);
    }

    /// <summary>
    /// A callback set while no tasks are queued is dropped, so it never fires.
    /// </summary>
    public void SetCallback(OnFinishAnimation cb)
    {
        if (0 < m_Task.Count)
        {
            m_Cb = cb;
        }
    }

    public void SetConnecting(bool c)
    {
        m_Connecting = c;
        if(m_WaitingCursor != null) m_WaitingCursor.gameObject.SetActive(true);
        
        // Makes the cover black and almost transparent.
        SetScreenColor(new Color(0.0f, 0.0f, 0.0f, 8.0f/255));
    }

    private void SetScreenColor(Color color)
    {
        if (m_ScreenCover != null)
        {
            UISprite spr = m_ScreenCover.GetComponent<UISprite>();
            if (spr != null)
            {
                spr.color = color;
            }
        }
    }

    public void StartFade(GameObject eventReceiver, String callWhenFinished, float duration, bool waitingCursor = false)
    {
        SetScreenColor(new Color(0.0f, 0.0f, 0.0f, 1.0f/255));

        // Fades the cover to alpha 1 over the given duration, then calls callWhenFinished on
        // eventReceiver. The connecting flag keeps the cover active until EndFade clears it.
        TweenAlpha ta = TweenAlpha.Begin(m_ScreenCover, duration, 1.0f);
        ta.eventReceiver = eventReceiver;
        ta.callWhenFinished = callWhenFinished;
        m_WaitingCursor.gameObject.SetActive(waitingCursor);
        m_Connecting = true;
    }

    public void EndFade()
    {
        m_WaitingCursor.gameObject.SetActive(false);
        m_Connecting = false;
    }
}

public abstract class WaitingAnimationTask
{
    public abstract void DoUpdate(float dt);
    public abstract bool IsAlive();
    public abstract void Close();
}
