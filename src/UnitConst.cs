/*
 * An empty class: it declares no members.
 */
using UnityEngine;

public class UnitConst
{
}
