/*
 * Moves a Transform between from and to, in local space by default or in world space when
 * useWorldPosition is set. The flag governs reads, writes, Reset and both capture methods, so from
 * and to must be entered in the same space it selects.
 */
using UnityEngine;

public class TransformTweenPosition : TransformTweenBase
{
	public Vector3 from;
	public Vector3 to;

	/// <summary>
	/// Hidden from the normal Inspector, so switching to world space has to be done from code.
	/// </summary>
	[HideInInspector]
	public bool useWorldPosition = false;

	public Vector3 Value { get { return useWorldPosition ? Transform.position : Transform.localPosition; } set { if(useWorldPosition) { Transform.position = value; } else { Transform.localPosition = value; } } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from (0,0,0) and to (0,4,0) at factor 0.75 place the object at (0,3,0).
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current position in the selected space, so a new tween does not move
		// anything.
		from = to = useWorldPosition ? Transform.position : Transform.localPosition;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = useWorldPosition ? Transform.position : Transform.localPosition;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = useWorldPosition ? Transform.position : Transform.localPosition;
	}
}
