/*
 * Caches the Transform of its GameObject and offers one-argument methods that set world or local
 * position, rotation, Euler angles, or local scale on it.
 */
using UnityEngine;
using UnityEngine.Events;

public class TransformHelper : MonoBehaviour
{
		private UnityEngine.Transform transform;

		public UnityEngine.Transform Transform {
				get {
						// The lookup runs on first access, and again whenever Unity's bool
						// conversion reports the cached reference as missing or destroyed.
						if (!transform) {
								transform = GetComponent<UnityEngine.Transform> ();
						}
						return transform;
				}
		}

		public void SetPosition (UnityEngine.Vector3 position)
		{
				Transform.position = position;
		}

		public void SetLocalPosition (Vector3 position)
		{
				Transform.localPosition = position;
		}

		public void SetEulerAngles (Vector3 euler)
		{
				Transform.eulerAngles = euler;
		}

		public void SetLocalEulerAngles (Vector3 euler)
		{
				Transform.localEulerAngles = euler;
		}

		public void SetRotation (Quaternion rotation)
		{
				Transform.rotation = rotation;
		}

		public void SetLocalRotation (Quaternion rotation)
		{
				Transform.localRotation = rotation;
		}

		public void SetLocalScale (Vector3 scale)
		{
				Transform.localScale = scale;
		}
}
