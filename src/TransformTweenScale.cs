/*
 * Scales a Transform by tweening localScale. Both ends default to one, so a new tween leaves the
 * object at its normal size.
 */
using UnityEngine;

public class TransformTweenScale : TransformTweenBase
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 Value { get { return Transform.localScale; } set { Transform.localScale = value; } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from (1,1,1) and to (0,0,0) at factor 0.5 halve the scale on every axis.
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current scale, so the size stays unchanged until one end is edited.
		from = to = Transform.localScale;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = Transform.localScale;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = Transform.localScale;
	}
}
