/*
 * Rotates a RectTransform in local space. The two ends are kept as Euler angles for editing and
 * rebuilt as quaternions every frame, and TweenBase supplies the eased factor between them.
 */
using UnityEngine;

public class RectTweenRotation : RectTweenBase
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion Value
    {
        get
        {
            return RectTransform.localRotation;
        }
        set
        {
            RectTransform.localRotation = value;
        }
    }

    //--------------------------------------------------------------------------------
    protected override void OnUpdate(float factor)
    {
        // The rotations are interpolated as whole rotations rather than component by component, so
        // the path can differ from a straight change of each angle.
        Value = TweenMath.SlerpUnclamped(Quaternion.Euler(from), Quaternion.Euler(to), factor);
    }

    //--------------------------------------------------------------------------------
    protected override void Reset()
    {
        // Reading eulerAngles returns values in the 0 to 360 range, so a rotation entered as -90
        // is captured as 270.
        from = to = RectTransform.localRotation.eulerAngles;
    }

    //--------------------------------------------------------------------------------
    [ContextMenu("Set 'From' To Current Value")]
    public override void SetFromToCurrentValue()
    {
        // The capture methods read the same normalized angles as Reset does.
        from = RectTransform.localRotation.eulerAngles;
    }

    //--------------------------------------------------------------------------------
    [ContextMenu("Set 'To' To Current Value")]
    public override void SetToToCurrentValue()
    {
        to = RectTransform.localRotation.eulerAngles;
    }
}
