/*
 * Declares a component that has no data or behavior of its own.
 */
using UnityEngine;

public class BillboardParticle : MonoBehaviour {
}
