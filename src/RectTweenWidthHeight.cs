/*
 * Tweens a RectTransform's width and height together as one Vector2, so both sizes move on the
 * same curve and timing.
 */
using UnityEngine;

public class RectTweenWidthHeight : RectTweenBase
{
	public Vector2 from;
	public Vector2 to;

	/// <summary>
	/// The setter writes the horizontal size and then the vertical size through
	/// SetSizeWithCurrentAnchors, so each axis keeps its anchors; the getter reads rect.size.
	/// </summary>
	public Vector2 Value { get { return RectTransform.rect.size; } set { RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value.x); RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value.y); } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from (100,50) and to (200,150) at factor 0.5 give a width of 150 and a
		// height of 100.
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current size, so nothing changes until one end is edited.
		from = to = RectTransform.rect.size;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = RectTransform.rect.size;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = RectTransform.rect.size;
	}
}
