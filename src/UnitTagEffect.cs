/*
 * Holds a UnitTag paired with an integer param, set directly after construction.
 */
using UnityEngine;

public class UnitTagEffect
{
    public UnitTag tag;
    public int param;

    public UnitTagEffect()
    {
    }
}
