// Replacement for NGUI 2.x's UIButtonTween, which plays the tweens of tweenTarget. The tweens are
// scene data the repository does not hold, so a play ends as it starts; what remains is the
// target's activation: enabled before playing and disabled after, as the conditions say.
using AnimationOrTween;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public Direction playDirection = Direction.Forward;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;

	public void Play(bool forward)
	{
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
			{
				return;
			}
			go.SetActive(true);
		}
		int direction = forward ? (int)playDirection : -(int)playDirection;
		if (direction != 0 && direction == (int)disableWhenFinished)
		{
			go.SetActive(false);
		}
	}
}
