using UnityEngine;

/// <summary>
/// Rotates a Transform in local space. The ends are kept as Euler angles for editing and rebuilt as
/// quaternions every frame, then blended by the eased factor that TweenBase supplies.
/// </summary>
public class TransformTweenRotation : TransformTweenBase
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion Value
    {
        get
        {
            return Transform.localRotation;
        }
        set
        {
            Transform.localRotation = value;
        }
    }

    //--------------------------------------------------------------------------------
    protected override void OnUpdate(float factor)
    {
        // The rotations are interpolated as whole rotations rather than per angle, so the path can
        // differ from a straight change of each Euler component.
        Value = TweenMath.SlerpUnclamped(Quaternion.Euler(from), Quaternion.Euler(to), factor);
    }

    //--------------------------------------------------------------------------------
    protected override void Reset()
    {
        // Reading eulerAngles returns values in the 0 to 360 range, so a rotation entered as -90
        // is captured as 270.
        from = to = Transform.localRotation.eulerAngles;
    }

    //--------------------------------------------------------------------------------
    [ContextMenu("Set 'From' To Current Value")]
    public override void SetFromToCurrentValue()
    {
        // The capture methods read the same normalized angles as Reset does.
        from = Transform.localRotation.eulerAngles;
    }

    //--------------------------------------------------------------------------------
    [ContextMenu("Set 'To' To Current Value")]
    public override void SetToToCurrentValue()
    {
        to = Transform.localRotation.eulerAngles;
    }
}
