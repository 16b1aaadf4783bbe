/*
 * Base for Transform tweens; it caches this object's Transform on first access.
 */
using UnityEngine;

public abstract class TransformTweenBase : TweenBase
{
	private Transform transform;
	public Transform Transform { get { if (transform == null) transform = GetComponent<Transform>(); return transform; } }
}
