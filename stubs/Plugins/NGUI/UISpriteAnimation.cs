// Replacement for NGUI 2.x's UISpriteAnimation (plays an atlas's sprites as frames). The frames are
// art the repository does not hold, so there is nothing to play.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	// NGUI starts the animation again from its first frame.
	public void Reset()
	{
	}
}
