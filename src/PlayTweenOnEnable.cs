/*
 * Restarts tweens each time this object is enabled: it gathers TweenBase components from the
 * target, optionally including its children, keeps those in the chosen group and plays them in the
 * set direction.
 */
using UnityEngine;

public class PlayTweenOnEnable : MonoBehaviour
{
	[SerializeField] GameObject target;
	[SerializeField] bool includeChildren;
	[SerializeField] int group;

	[SerializeField] TweenBase.TweenDirection direction = TweenBase.TweenDirection.Forward;

	void OnEnable()
	{
		// Tweens are gathered from target, which defaults to this object.
		if(target == null)
		{
			target = gameObject;
		}

		TweenBase[] tweens = includeChildren ? target.GetComponentsInChildren<TweenBase>() : target.GetComponents<TweenBase>();

		foreach(TweenBase tween in tweens)
		{
			// Only tweens with a matching group number react, so separate sets of tweens on one
			// object can be started independently.
			if(tween.group == group)
			{
				// Forward and Reverse restart from the start or the end, while Toggle turns around
				// from the current point.
				switch(direction)
				{
					case TweenBase.TweenDirection.Reverse:
					tween.ResetAndPlay(false);
					break;
					
					case TweenBase.TweenDirection.Toggle:
					tween.Toggle();
					break;

					case TweenBase.TweenDirection.Forward:
					tween.ResetAndPlay(true);
					break;
				}
			}
		}
	}
}
