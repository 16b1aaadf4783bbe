using UnityEngine;

/// <summary>
/// Animates the width of a RectTransform between from and to, using the RectTransform cached by
/// RectTweenBase and keeping the anchors as they are.
/// </summary>
public class RectTweenWidth : RectTweenBase
{
	public float from;
	public float to;

	/// <summary>
	/// Reads rect.width but writes through SetSizeWithCurrentAnchors, which adjusts sizeDelta so
	/// the width comes out right even when the anchors are stretched.
	/// </summary>
	public float Value { get { return RectTransform.rect.width; } set { RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value); } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from 300 and to 100 at factor 0.25 give a width of 250.
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current width, so the tween does nothing until one end is changed.
		from = to = RectTransform.rect.width;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = RectTransform.rect.width;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = RectTransform.rect.width;
	}
}
