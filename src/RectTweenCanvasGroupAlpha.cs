/*
 * Fades a CanvasGroup's alpha between from and to as TweenBase drives it, looking the component up
 * once and caching it.
 */
using UnityEngine;

[RequireComponent(typeof (CanvasGroup))]
public class RectTweenCanvasGroupAlpha : RectTweenBase
{
	public float from = 1;
	public float to;

	CanvasGroup canvasGroup;
	public CanvasGroup CanvasGroup { get { if(!canvasGroup) { canvasGroup = GetComponent<CanvasGroup>(); } return canvasGroup; } }

	public float Value { get { return CanvasGroup.alpha; } set { CanvasGroup.alpha = value; } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// The factor is the eased value from Sample. For example, from 1 and to 0 at factor 0.25
		// set the alpha to 0.75.
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Unity calls this when the component is added or reset in the editor; setting both ends
		// equal means a new tween leaves the alpha unchanged until one end is edited.
		from = to = CanvasGroup.alpha;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		// Captures the current alpha as the start value, so a fade can be set up by posing it in
		// the editor.
		from = CanvasGroup.alpha;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = CanvasGroup.alpha;
	}
}
