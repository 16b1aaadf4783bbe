/*
 * Zooms an orthographic camera by tweening its orthographicSize. Both ends default to 5, and the
 * camera is looked up once and cached.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class TweenCameraOrthoSize : TweenBase
{
	Camera camera;
	public Camera Camera { get { if(!camera) { camera = GetComponent<Camera>(); } return camera; } }

	public float from = 5;
	public float to = 5;

	/// <summary>
	/// The size only has a visible effect while the camera is orthographic; in perspective mode it
	/// is still written but changes nothing on screen.
	/// </summary>
	public float Value { get { return Camera.orthographicSize; } set { Camera.orthographicSize = value; } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// For example, from 5 and to 10 at factor 0.4 give a size of 7.
		Value = TweenMath.LerpUnclamped(from, to, factor);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Both ends take the current size, so a new tween leaves the zoom unchanged.
		from = to = Camera.orthographicSize;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		from = Camera.orthographicSize;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = Camera.orthographicSize;
	}
}
