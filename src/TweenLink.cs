/*
 * Runs one step of a chain: after an optional delay it reports its start, resets and plays every
 * TweenBase on its target objects, and waits until each has raised its finished event. It then
 * removes its counter and reports its finish. Disabling the object stops the coroutine, so neither
 * finish callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TweenLink : MonoBehaviour {
	public enum LinkStartCondition {
		TimeSinceChainStarted,
		TimeSincePreviousLinkStarted,
		TimeSincePreviousLinkFinished
	}

	[SerializeField]
	private GameObject[] tweenTargets = null;

	[SerializeField]
	private UnityEvent onStartedEvent = null;
	[SerializeField]
	private UnityEvent onFinishedEvent = null;

    void OnDisable() {
        StopAllCoroutines();
    }

	public IEnumerator PlayCoroutine(float delay, UnityAction<TweenLink> onStarted, UnityAction<TweenLink> onFinished) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		if (onStarted != null) {
			onStarted(this);
		}

		if (onStartedEvent != null) {
			onStartedEvent.Invoke();
		}

		List<TweenBase> tweens = new List<TweenBase>();

		foreach (var go in tweenTargets) {
			// Unassigned or destroyed targets are skipped.
			if (!go) continue;

			tweens.AddRange(go.GetComponents<TweenBase>());
		}

		int finished = 0;
		UnityAction count = delegate {
			finished++;
		};

		// The listener is added before ResetAndPlay, so a tween that finishes during that call is
		// counted too.
		foreach (var tween in tweens) {
			tween.onFinishedEvent.AddListener(count);
			tween.ResetAndPlay(true);
		}

		// With no tweens the count is already met, so the link finishes in the same frame it
		// starts.
		while (finished < tweens.Count) {
			yield return null;
		}

		foreach (var tween in tweens) {
			tween.onFinishedEvent.RemoveListener(count);
		}

		if (onFinished != null) {
			onFinished(this);
		}

		if (onFinishedEvent != null) {
			onFinishedEvent.Invoke();
		}
	}
}
