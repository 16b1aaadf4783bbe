/*
 * Scales a UI element by tweening localScale between from and to. Unlike TransformTweenScale, both
 * ends start at the zero vector until Reset or editing sets them.
 */
using UnityEngine;
using UnityEngine.Events;

public class RectTweenScale : RectTweenBase
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 Value { get { return RectTransform.localScale; } set { RectTransform.localScale = value; } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from (1,1,1) and to (2,2,2) at factor 0.5 give 1.5 on every axis, including
		// z.
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current scale, so a newly added tween leaves the size unchanged.
		from = to = RectTransform.localScale;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = RectTransform.localScale;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = RectTransform.localScale;
	}
}
