// Stand-in for the BlurEffect image effect: a component that is switched on and off.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
