/*
 * Keeps the device screen awake while at least one SleepLock is held, using a shared reference
 * count in ScreenCenter. Dispose releases a lock at once. The finalizer only queues a release in
 * an Interlocked counter, and the queued releases take effect when FlashCounter runs. For example,
 * with two locks held, releasing one leaves NeverSleep on, and releasing the second restores the
 * system setting.
 */
using System;
using System.Threading;
using UnityEngine;

public class SleepLock : IDisposable
{
    private bool m_Held = false;

    public SleepLock()
    {
        ScreenCenter.IncSleepLock();
        m_Held = true;
    }

    ~SleepLock()
    {
        // m_Held guards against a double release, so Dispose followed by finalization lowers the
        // count only once.
        if (m_Held)
        {
            m_Held = false;
            ScreenCenter.RequestDecSleepLock();
        }
    }

    public void Dispose()
    {
        if (m_Held)
        {
            m_Held = false;
            ScreenCenter.DecSleepLock();
        }
    }
}

public static class ScreenCenter
{
    private static int SleepLockCount = 0;
    private static int RequestDecSleepLockCount = 0;

    public static void IncSleepLock()
    {
        if (SleepLockCount == 0)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        ++SleepLockCount;
    }

    public static void DecSleepLock()
    {
        --SleepLockCount;
        if (SleepLockCount == 0)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static void RequestDecSleepLock()
    {
        Interlocked.Increment(ref RequestDecSleepLockCount);
    }

    public static void FlashCounter()
    {
        // Takes the queued count and resets it in one atomic step, so a request that arrives
        // meanwhile is kept for the next call.
        int requestCount = Interlocked.Exchange(ref RequestDecSleepLockCount, 0);
        for (int i = 0; i < requestCount; ++i)
        {
            DecSleepLock();
        }
    }
}
