/*
 * Adds the frame time to a counter on each frame while the component is enabled, and when the
 * counter reaches the duration it invokes the finished event and disables itself. Whether the
 * component is enabled is the run state: StartTimer resets the count and enables, StopTimer resets
 * and disables, and PauseTimer and ResumeTimer switch it without changing the count. The static
 * Create overloads add the component, set the duration and register listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class Timer : MonoBehaviour
{
		[SerializeField]
		private bool useUnscaledTime;

		private float timer;

		[MinValue(0)]
		[SerializeField]
		private float
				duration = 1;

		[SerializeField]
		private UnityEvent
				onFinishedEvent = new UnityEvent ();

		#region Public properties

		public float Duration {
				get {
						return duration;
				}
				set {
						// Negative durations are clamped to zero.
						duration = Mathf.Clamp (value, 0, float.MaxValue);
				}
		}

		public bool UseUnscaledTime {
				get {
						return useUnscaledTime;
				}
				set {
						useUnscaledTime = value;
				}
		}

		public UnityEvent OnFinishedEvent {
				get {
						return onFinishedEvent;
				}
		}

		public float ElapsedTime
		{
			get{ return timer; }
		}

		public float RemainingTime
		{
			get{ return duration - timer; }
		}

		public float NormalizedTime {
				get {
						// A zero duration returns 0 here instead of dividing by zero.
						return duration > 0 ? timer / duration : 0;
				}
				set {
						// The value is clamped to 0..1 first, so with a duration of 4, a value of
						// 0.25 sets the counter to 1 and a value of 2 sets it to 4.
						value = Mathf.Clamp01 (value);
						timer = duration * value;
				}
		}

		#endregion

		#region Private properties

		private float DeltaTime {
				get {
						return useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
				}
		}

		#endregion

		#region MonoBehaviour callbacks

		void Update ()
		{
				// The clamp stops the counter at exactly the duration, which makes the equality
				// test below hold; with a duration of 1, a counter of 0.98 and a delta of 0.05,
				// the counter becomes 1.
				timer = Mathf.Clamp (timer + DeltaTime, 0, duration);
				if (timer == duration) {
						onFinishedEvent.Invoke ();
						// Disabling stops Update, so the event fires once, until the component is
						// enabled again.
						enabled = false;
				}
		}

		#endregion

		#region Public methods

		public void StartTimer ()
		{
				timer = 0;
				enabled = true;
		}

		public void StopTimer ()
		{
				timer = 0;
				enabled = false;
		}

		public void PauseTimer ()
		{
				enabled = false;
		}

		public void ResumeTimer ()
		{
				enabled = true;
		}

		#endregion

		#region Static

		public static Timer Create (GameObject attachedTo, float duration, params UnityAction[] actions)
		{
				var timer = attachedTo.AddComponent<Timer> ();
				timer.Duration = duration;
				if (actions != null) {
						foreach (var item in actions) {
									timer.OnFinishedEvent.AddListener (item);
						}
				}
				return timer;
		}

		public static Timer Create (float duration, params UnityAction[] actions)
		{
				// This overload hosts the timer on a new GameObject named Timer.
				return Create (new GameObject ("Timer"), duration, actions);
		}

		public static Timer Create (float duration)
		{
				return Create (duration, new UnityAction[0]);
		}

		#endregion
}
