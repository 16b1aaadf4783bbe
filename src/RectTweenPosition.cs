/*
 * Tweens a UI element's anchoredPosition, the pivot's offset from its anchors, between from and
 * to.
 */
using UnityEngine;

public class RectTweenPosition : RectTweenBase
{
	public Vector2 from;
	public Vector2 to;

	/// <summary>
	/// Values are in anchored space, so the same numbers land in different screen places under
	/// different anchors.
	/// </summary>
	public Vector2 Value { get { return RectTransform.anchoredPosition; } set { RectTransform.anchoredPosition = value; } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from (0,0) and to (100,-50) at factor 0.2 give (20,-10).
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current anchored position, so nothing moves until one end is edited.
		from = to = RectTransform.anchoredPosition;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = RectTransform.anchoredPosition;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = RectTransform.anchoredPosition;
	}
}
