/*
 * Four abstract callbacks, each given the page's own WinMoniker, for the start and end of paging
 * in and paging out.
 */
using UnityEngine;

public abstract class SubPageContent : MonoBehaviour
{
    public abstract void BeginPageIn(WinMoniker thisMoniker);
    public abstract void EndPageIn(WinMoniker thisMoniker);
    public abstract void BeginPageOut(WinMoniker thisMoniker);
    public abstract void EndPageOut(WinMoniker thisMoniker);
}
