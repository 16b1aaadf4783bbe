/*
 * Linear interpolation without clamping t, so values outside 0 to 1 extrapolate, plus a quaternion
 * slerp that extends past that range. Example: LerpUnclamped(10, 20, 1.5) gives 10 * -0.5 + 20 *
 * 1.5 = 25.
 */
using UnityEngine;

public class TweenMath {
	public static float LerpUnclamped(float from, float to, float t) {
		return from * (1f - t) + to * t;
	}

	public static Vector2 LerpUnclamped(Vector2 from, Vector2 to, float t) {
		return from * (1f - t) + to * t;
	}

	public static Vector3 LerpUnclamped(Vector3 from, Vector3 to, float t) {
		return from * (1f - t) + to * t;
	}

	public static Vector4 LerpUnclamped(Vector4 from, Vector4 to, float t) {
		return from * (1f - t) + to * t;
	}

	public static Color LerpUnclamped(Color from, Color to, float t) {
		return from * (1f - t) + to * t;
	}

	public static Quaternion SlerpUnclamped(Quaternion from, Quaternion to, float t) {
		// workaround: Slerp fails at t above 1 or below 0.
		if (t > 1f) {
			Quaternion delta = SlerpUnclamped(from, to, t / 2f);
			// Above 1, the rotation to t/2 is composed with itself relative to from; the recursion
			// keeps halving t until it is at most 1.
			return delta * Quaternion.Inverse(from) * delta;
		} else if (t < 0) {
            return SlerpUnclamped(to, from, 1f-t);
		}

		// default behavior between 0 and 1
		return Quaternion.Slerp(from, to, t);
	}
}
