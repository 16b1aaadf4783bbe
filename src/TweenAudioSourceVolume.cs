/*
 * Fades an AudioSource's volume between from and to. Its capture methods carry no ContextMenu
 * attribute, so they can only be called from code.
 */
using UnityEngine;

[RequireComponent(typeof (AudioSource))]
public class TweenAudioSourceVolume : TweenBase
{
	public float from;
	public float to;

	AudioSource audioSource;
	public AudioSource AudioSource { get { if(!audioSource) { audioSource = GetComponent<AudioSource>(); } return audioSource; } }

	/// <summary>
	/// Reset and the capture methods go through this property, so they read the same volume that
	/// the tween writes.
	/// </summary>
	public float Value { get { return AudioSource.volume; } set { AudioSource.volume = value; } }

	//--------------------------------------------------------------------------------
	
	protected override void OnUpdate(float normalizedTime)
	{
		// The argument is the eased value passed in by Sample, not raw time. For example, from 0
		// and to 1 at 0.5 set the volume to 0.5.
		Value = TweenMath.LerpUnclamped(from, to, normalizedTime);
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		from = to = Value;
	}

	//--------------------------------------------------------------------------------
	public override void SetFromToCurrentValue()
	{
		from = Value;
	}

	//--------------------------------------------------------------------------------
	public override void SetToToCurrentValue()
	{
		to = Value;
	}
}
