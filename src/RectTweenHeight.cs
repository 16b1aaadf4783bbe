/*
 * Animates the height of a RectTransform between from and to, using the RectTransform cached by
 * RectTweenBase and keeping the anchors as they are.
 */
using UnityEngine;

public class RectTweenHeight : RectTweenBase
{
	public float from;
	public float to;

	/// <summary>
	/// Reads rect.height but writes through SetSizeWithCurrentAnchors, which adjusts sizeDelta so
	/// the height comes out right even when the anchors are stretched.
	/// </summary>
	public float Value { get { return RectTransform.rect.height; } set { RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value); } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from 100 and to 200 at factor 0.5 give a height of 150.
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current height, so the tween does nothing until one end is changed.
		from = to = RectTransform.rect.height;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = RectTransform.rect.height;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = RectTransform.rect.height;
	}
}
