// Stand-in for the FingerGestures toolbox: TBSwipe, a swipe detector switched on and off by the game.
using UnityEngine;

public class TBSwipe : TBComponent
{
}
