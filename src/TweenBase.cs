/*
 * Drives a value over time for its subclasses. Each frame, Update advances a normalized time at a
 * speed based on duration, wraps or bounces it according to style, and passes it to Sample, which
 * runs it through the curve and hands the eased value to OnUpdate. The sign of amountPerDelta is
 * the play direction: Play and Toggle set it, and PingPong flips it. A tween stops by disabling
 * itself, and OnDisable clears started, so the next enable arms the delay again.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class TweenBase : MonoBehaviour
{
	/// <summary>
	/// Once stops at an end, Loop wraps back around, and PingPong reverses at each end.
	/// </summary>
	public enum TweenStyle { Once, Loop, PingPong }
	/// <summary>
	/// The values match the sign of amountPerDelta. Toggle is only an instruction for callers such
	/// as PlayTweenOnEnable; Direction never returns it.
	/// </summary>
	public enum TweenDirection { Reverse = -1, Toggle = 0, Forward = 1 }

	public TweenStyle style = TweenStyle.Once;

	/// <summary>
	/// For Loop and PingPong, this also fires onFinishedEvent once per cycle, not only when a
	/// positive loopCount is reached.
	/// </summary>
	public bool invokeOnFinishedAfterLoop = false;

	/// <summary>
	/// Selects the clock used for both the delay and the per-frame step, so an unscaled tween keeps
	/// running when the time scale is 0.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("useRealTime")]
	public bool useUnscaledTime = false;

	/// <summary>
	/// Seconds to wait after each start before time advances, measured on the chosen clock.
	/// </summary>
	[MinValue(0f)]
	public float delay = 0;

	/// <summary>
	/// Only positive counts end a Loop or PingPong, so -1 and 0 both mean it repeats forever; Once
	/// ignores this value.
	/// </summary>
	[MinValue(-1f)]
	public int loopCount = -1;

	/// <summary>
	/// Sample scales time by the last key's time, so the curve may end at a time other than 1.
	/// </summary>
	public AnimationCurve animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	/// <summary>
	/// Zero makes Once finish on its first step after the delay; for other styles it sets the speed
	/// to 1000 per second.
	/// </summary>
	[MinValue(0f)]
	public float duration = 1; 

	public int group = 0;

	/// <summary>
	/// Fired when a counted loop or a Once tween finishes, and also once per cycle when
	/// invokeOnFinishedAfterLoop is set.
	/// </summary>
	public UnityEvent onFinishedEvent = new UnityEvent();

	//================================================================================
	//
	//================================================================================

	private bool	started;
	/// <summary>
	/// The moment the delay ends, set when Update finds started false.
	/// </summary>
	private float	startTime;
	/// <summary>
	/// Progress through the current cycle; one step may push it past 0 or 1 before it is wrapped,
	/// bounced or clamped.
	/// </summary>
	private float	normalizedTime;

	/// <summary>
	/// Normalized units per second, with the sign as the direction. The starting 1000 already
	/// equals what a zero duration would give, which matters because cachedDuration also starts at
	/// 0 and would skip the recompute.
	/// </summary>
	private float	amountPerDelta = 1000;
	private float	cachedDuration;

	/// <summary>
	/// Completed cycles toward loopCount; it is reset on each start and when the count is reached.
	/// </summary>
	private int		loopCounter;

	//================================================================================

	public TweenDirection Direction { get { return (TweenDirection) (amountPerDelta < 0 ? -1 : 1); } }
	/// <summary>
	/// Setting this clamps the value to 0..1 and samples it at once, so the target jumps there even
	/// while the tween is disabled.
	/// </summary>
	public float NormalizedTime { get { return normalizedTime; } set { normalizedTime = Mathf.Clamp01(value); Sample(normalizedTime); } }
	
	protected abstract void OnUpdate(float normalizedTime);	// update Target w/ normalizedTime

	//--------------------------------------------------------------------------------

	protected abstract void Reset();						// Reset must set From & To to Target's current value.
	public abstract void SetFromToCurrentValue();			// Set From to Target's current value.
	public abstract void SetToToCurrentValue();				// Set To to Target's current value.

	//--------------------------------------------------------------------------------
	// On Play or change to Duration, calculate amountPerDelta.
	//--------------------------------------------------------------------------------

	float AmountPerDelta
	{
		// Recomputes only when duration changed since the last read and keeps the current sign.
		// For example, a duration of 2 gives ±0.5 per second, while 0 or a negative duration gives
		// ±1000.
		get
		{
			if(cachedDuration != duration)
			{
				cachedDuration = duration;

				amountPerDelta = Mathf.Abs(duration > 0 ? 1 / duration : 1000) * Mathf.Sign(amountPerDelta);
			}

			return amountPerDelta;
		}
	}

	//--------------------------------------------------------------------------------

	float DeltaTime { get { return useUnscaledTime ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.deltaTime; } }
	/// <summary>
	/// These properties hide UnityEngine.Time inside this class, which is why the full name is used
	/// here.
	/// </summary>
	float Time { get { return useUnscaledTime ? UnityEngine.Time.unscaledTime : UnityEngine.Time.time; } }

	//--------------------------------------------------------------------------------

	protected virtual void Start()
	{
		// Runs one step immediately, so the start time is set and, with no delay, the first sample
		// is applied as soon as the component starts.
		Update();
	}

	//--------------------------------------------------------------------------------
	// Update() controls all play states (Delay, Play, Loop, PingPong, Finish).
	//--------------------------------------------------------------------------------

	void Update()
	{
		if(!started) // started Delay
		{
			started = true;
			// For example, with a delay of 0.5 started at time 10, progress begins at 10.5; until
			// then the target keeps its current value.
			startTime = Time + delay;
			loopCounter = 0;
		}

		if(Time < startTime)
		{
			return;
		}

		// Update NormalizedTime.

		normalizedTime += AmountPerDelta * DeltaTime;

		// Check Loop.

		if(style == TweenStyle.Loop)
		{
			// Keeps the fraction past either end. For example, 1.3 becomes 0.3 and -0.3 becomes 0.7,
			// so time is not lost between cycles.
			if(normalizedTime > 1 || normalizedTime < 0)
			{
				normalizedTime -= Mathf.Floor(normalizedTime);

				// When the count is reached, the tween is disabled at the end it plays toward.
				if(loopCount > 0 && ++loopCounter >= loopCount)
				{
					// Snaps to that end and samples it, so the wrapped fraction is not left
					// showing.
					NormalizedTime = amountPerDelta > 0 ? 1 : 0;
					enabled = false;
					// Cleared so that counting starts from zero again next time.
					loopCounter = 0;

					if(onFinishedEvent != null)
					{
						onFinishedEvent.Invoke();
					}
				}
				else if(invokeOnFinishedAfterLoop && onFinishedEvent != null)
				{
					// Fires on every wrap that does not finish the count, so an endless loop
					// reports each cycle.
					onFinishedEvent.Invoke();
				}
			}
		}

		// Check PingPong.

		else if(style == TweenStyle.PingPong)
		{
			// Overshooting 1 bounces back: 1.2 becomes 0.8 and the direction reverses. This end
			// does not count a cycle.
			if(normalizedTime > 1)
			{
				normalizedTime = 1 - (normalizedTime - Mathf.Floor(normalizedTime));
				amountPerDelta = -amountPerDelta;
			}
			else if(normalizedTime < 0)
			{
				// Overshooting 0 is mirrored, so -0.1 becomes 0.1. Only this end counts toward
				// loopCount, so one cycle is a full trip there and back.
				normalizedTime = -normalizedTime;
				normalizedTime -= Mathf.Floor(normalizedTime);
				amountPerDelta = -amountPerDelta;

				// When the count is reached, the tween is disabled exactly at 0.
				if(loopCount > 0 && ++loopCounter >= loopCount)
				{
					NormalizedTime = 0;
					enabled = false;
					loopCounter = 0;

					if(onFinishedEvent != null)
					{
						onFinishedEvent.Invoke();
					}
				}
				else if(invokeOnFinishedAfterLoop && onFinishedEvent != null)
				{
					onFinishedEvent.Invoke();
				}
			}
		}

		// Check Finish.

		if(style == TweenStyle.Once)
		{
			// A zero duration finishes at once; otherwise Once finishes only after progress passes
			// an end.
			if(duration == 0 || normalizedTime > 1 || normalizedTime < 0)
			{
				// The clamped value is sampled, so the target lands exactly on the curve's end
				// value.
				normalizedTime = Mathf.Clamp01(normalizedTime);

				Sample(normalizedTime);

				// Finishes when the end reached is the one being played toward, or at once when
				// the duration is zero.
				if(duration == 0 || (normalizedTime == 1 && amountPerDelta > 0) || (normalizedTime == 0 && amountPerDelta < 0))
				{
					enabled = false;

					if(onFinishedEvent != null)
					{
						onFinishedEvent.Invoke();
					}
				}
				// Returns so that the general Sample below does not run a second time.
				return;
			}
		}

		// Deliver Sample.
		
		Sample(normalizedTime);
	}

	//--------------------------------------------------------------------------------

	void OnDisable()
	{
		// Clearing started makes the next enable re-arm the delay and the loop counter, but
		// normalizedTime is kept, so a plain re-enable resumes from where it stopped.
		started = false;
	}

	//================================================================================
	// PUBLIC
	//================================================================================

	[ContextMenu("Play Forward")]
	public void PlayForward()
	{
		// Plays forward from the current point without resetting progress.
		Play(true);
	}

	[ContextMenu("Play Reverse")]
	public void PlayReverse()
	{
		Play(false);
	}

	[ContextMenu("Debug")]
	public void DEBUG()
	{
		Debug.Log("Debug");
	}

	/// <summary>
	/// Jumps to the given point, clamped and sampled, then plays from there; clearing started first
	/// makes the delay apply again.
	/// </summary>
	public void PlayAtTime(float normalizedTime, bool forward)
	{
		started = false;
		NormalizedTime = normalizedTime;

		Play(forward);
	}

	/// <summary>
	/// Starts from 0 when going forward or from 1 in reverse, so the tween always runs its full
	/// length.
	/// </summary>
	public void ResetAndPlay(bool forward)
	{
		started = false;
		NormalizedTime = forward ? 0 : 1;

		Play(forward);
	}

	public void Toggle()
	{
		// Heads back toward 0 from anywhere past the start, and otherwise plays toward 1. For
		// example, at 0.4 a forward tween turns around. It takes no immediate step, so the next
		// regular Update picks up the change.
		if(normalizedTime > 0)
		{
			// Reading AmountPerDelta here also refreshes the speed if the duration changed.
			amountPerDelta = -Mathf.Abs(AmountPerDelta);
		}
		else
		{
			amountPerDelta = Mathf.Abs(AmountPerDelta);
		}

		enabled = true;
	}

	//--------------------------------------------------------------------------------
	// Samples Easing.
	//--------------------------------------------------------------------------------

	public void Sample(float normalizedTime)
	{
		// Clamps the time, scales it by the last key's time and passes the curve value to
		// OnUpdate. For example, with a last key at 2, a time of 0.5 evaluates the curve at 1.
		OnUpdate(animationCurve.Evaluate(Mathf.Clamp01(normalizedTime) * animationCurve[animationCurve.length - 1].time));
	}

	//================================================================================
	// PRIVATE
	//================================================================================

	void Play(bool forward)
	{
		// Reading AmountPerDelta refreshes the speed for the current duration; the sign then comes
		// from forward, not from the previous direction.
		amountPerDelta = Mathf.Abs(AmountPerDelta);

		if(!forward)
		{
			amountPerDelta = -amountPerDelta;
		}

		// Enabling the tween and stepping it at once applies the first change in this frame.
		// Because ResetAndPlay and PlayAtTime clear started first, that step arms a fresh delay.
		enabled = true;

		Update();
	}
}
