/*
 * Plays a sequence of TweenLinks: Play starts every link timed from the chain start, each with its
 * own delay, and the link callbacks then start the next link in the list when it waits on its
 * predecessor starting or finishing. activeLinks holds links already started in this play so that
 * none runs twice. The finished event fires when the last link in the list finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class TweenChain : MonoBehaviour {

	public enum LinkStartCondition {
		TimeSinceChainStarted,
		TimeSincePreviousLinkStarted,
		TimeSincePreviousLinkFinished
	}

	[System.Serializable]
	public class Link {
		[SerializeField]
		private TweenLink tweenLink = null;
		[SerializeField]
		private LinkStartCondition startCondition = LinkStartCondition.TimeSinceChainStarted;
		[MinValue(0f)]
		[SerializeField]
		private float startTime = 0f;

		public TweenLink TweenLink { get { return tweenLink; } }
		public LinkStartCondition StartCondition { get { return startCondition; } }
		public float StartTime { get { return startTime; } }
	}

	[SerializeField]
	private List<Link> links = null;

	[SerializeField]
	private UnityEvent onStartedEvent = null;
	[SerializeField]
	private UnityEvent onFinishedEvent = null;

	/// <summary>
	/// Reset by each Play; OnLinkStarted and OnLinkFinished read it, so Play must run first.
	/// </summary>
	private List<Link> activeLinks;

	void OnDisable() {
		StopAllCoroutines();
	}

	[ContextMenu("Play")]
	public void Play() {
		activeLinks = new List<Link>();

		if (onStartedEvent != null) {
			onStartedEvent.Invoke();
		}

		foreach (var link in links) {
			if (link.StartCondition == LinkStartCondition.TimeSinceChainStarted) {
				StartCoroutine(link.TweenLink.PlayCoroutine(link.StartTime, OnLinkStarted, OnLinkFinished));
				activeLinks.Add(link);
			}
		}
	}

	void OnLinkStarted(TweenLink link) {
		// Links are matched by their TweenLink, so when several entries share one, the first of
		// them decides which link comes next.
		int index = links.FindIndex((Link l) => { return l.TweenLink == link; });
		if (index + 1 < links.Count) {
			Link nextLink = links[index + 1];
			if (!activeLinks.Contains(nextLink) && nextLink.TweenLink && nextLink.StartCondition == LinkStartCondition.TimeSincePreviousLinkStarted) {
				StartCoroutine(nextLink.TweenLink.PlayCoroutine(nextLink.StartTime, OnLinkStarted, OnLinkFinished));
				activeLinks.Add(nextLink);
			}
		}
	}

	void OnLinkFinished(TweenLink link) {
		int index = links.FindIndex((Link l) => { return l.TweenLink == link; });
		if (index + 1 < links.Count) {
			Link nextLink = links[index + 1];
			if (!activeLinks.Contains(nextLink) && nextLink.TweenLink && nextLink.StartCondition == LinkStartCondition.TimeSincePreviousLinkFinished) {
				StartCoroutine(nextLink.TweenLink.PlayCoroutine(nextLink.StartTime, OnLinkStarted, OnLinkFinished));
				activeLinks.Add(nextLink);
			}
		} else if (index == links.Count - 1) {
			if (onFinishedEvent != null) {
				onFinishedEvent.Invoke();
			}
		}
	}
}
