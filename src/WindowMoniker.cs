/*
 * WinMoniker names a page by Address, which is the host's lookup key, along with a Group, a
 * serialized index and a caption. WindowMoniker pairs a moniker with its WindowControl;
 * StaticWindowMoniker supplies both from serialized fields and forwards host binding.
 * WindowControl is the contract WindowHost calls during transitions.
 */
using System;
using UnityEngine;

[Serializable]
public class WinMoniker
{
    public string	 Address;
    public int		 Group;
	[SerializeField] private MonikerIndex _Index;
    public string	 Caption;

	/// <summary>
	/// Exposes the serialized enum as an int.
	/// </summary>
	public int Index { get { return (int)this._Index; } }

	public bool IsIndex(MonikerIndex index)
	{
		return this._Index == index;
	}

	public bool IsEqual(MonikerIndex index, int group)
	{
		return this._Index == index && this.Group == group;
	}

    /// <summary>
    /// Copies all four fields from a.
    /// </summary>
    public void Set(WinMoniker a)
    {
        this.Address = a.Address;
        this.Group   = a.Group;
        this._Index     = (MonikerIndex)a.Index;
        this.Caption = a.Caption;
    }
    
    /// <summary>
    /// Resets only the index, to Home, and the group. Address and Caption are left unchanged.
    /// </summary>
    public void Clear()
    {
        this._Index     = MonikerIndex.Home;
        this.Group   = 0;
    }
    
    /// <summary>
    /// Returns true when Group is zero, so a moniker just cleared gives true.
    /// </summary>
    public bool IsClear()
    {
        return ( Group == 0 );
    }

	public void DebugLog()
	{
	    UnityEngine.Debug.Log("address:" + Address + " index:" + Index + " group:" + Group);
	}
}

public abstract class WindowMoniker : MonoBehaviour {
    public abstract WinMoniker    Moniker();
    public abstract WindowControl Control();
}

public class StaticWindowMoniker : WindowMoniker {
    public WinMoniker    m_Moniker;
    public WindowControl m_Control;
    public override WinMoniker Moniker() { return m_Moniker; }
    public override WindowControl Control() { return m_Control; }
    /// <summary>
    /// Called from WindowHost.Awake, which passes the host on to the paired control.
    /// </summary>
    public void BindHost( WindowHost host )
    {
        m_Control.BindHost( host );
    }

}

/// <summary>
/// For each transition the host calls BeginPageOut, then PageOut every frame until it returns true,
/// then EndPageOut. It follows with BeginPageIn, PageIn until it returns true, and EndPageIn.
/// isNeedToPageOut is asked when the target changes during a page-in.
/// </summary>
public abstract class WindowControl : MonoBehaviour {
    protected WindowHost        m_Host;
    public    abstract bool isNeedToPageOut( WinMoniker thisMoniker, WinMoniker nextMoniker );

    public    abstract void BeginPageIn( WinMoniker thisMoniker, WinMoniker prevMoniker );
    // true:完了
    public    abstract bool PageIn( float dt, WinMoniker thisMoniker, bool skipTransition );
    public    abstract void EndPageIn( WinMoniker thisMoniker );
    public    abstract void BeginPageOut( WinMoniker thisMoniker, WinMoniker nextMoniker );
    /// <summary>
    /// Returns true once the page has finished leaving, as PageIn does for arriving.
    /// </summary>
    public    abstract bool PageOut( float dt, WinMoniker thisMoniker, bool skipTransition );
    public    abstract void EndPageOut( WinMoniker thisMoniker );

    public void BindHost( WindowHost host )
    {
        m_Host = host;
    }
    
}
