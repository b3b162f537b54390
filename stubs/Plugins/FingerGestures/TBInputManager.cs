// Stand-in for the FingerGestures toolbox: TBInputManager, which routes gestures to TB components.
using UnityEngine;

public class TBInputManager : MonoBehaviour
{
}
