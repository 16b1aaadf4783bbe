/*
 * Moves a RectTransform's pivot between two normalized points as TweenBase advances.
 */
using UnityEngine;

public class RectTweenPivot : RectTweenBase
{
	public Vector2 from;
	public Vector2 to;

	/// <summary>
	/// Changing only the pivot shifts where the rect sits around its anchored position, so the
	/// element also appears to move.
	/// </summary>
	public Vector2 Value { get { return RectTransform.pivot; } set { RectTransform.pivot = value; } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from (0,0) and to (1,1) at factor 0.5 put the pivot at the center,
		// (0.5,0.5).
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current pivot, so a fresh tween leaves the element where it is.
		from = to = RectTransform.pivot;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = RectTransform.pivot;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = RectTransform.pivot;
	}
}
