/*
 * Base for UI tweens; it caches the required RectTransform on first access so subclasses avoid
 * repeated lookups.
 */
using UnityEngine;

[RequireComponent(typeof (RectTransform))]
public abstract class RectTweenBase : TweenBase
{
	private RectTransform rectTransform;
	public RectTransform RectTransform { get { if (rectTransform == null) rectTransform = GetComponent<RectTransform>(); return rectTransform; } }
}
