using UnityEngine;

public static class Bezier {

	/// <summary>
	/// Quadratic Bezier at t in 0..1; e.g. from 0, control 2, to 0 at t 0.5 gives 1.
	/// </summary>
	public static float Curve(float from, float control, float to, float t) {
		return from * (1f - t) * (1f - t) + control * 2f * (1f - t) * t + to * t * t;
	}

	public static Vector3 Curve(Vector3 from, Vector3 control, Vector3 to, float t) {
		from.x = Curve(from.x, control.x, to.x, t);
		from.y = Curve(from.y, control.y, to.y, t);
		from.z = Curve(from.z, control.z, to.z, t);
		return from;
	}

	/// <summary>
	/// Returns a control point whose curve at t 0.5 sits as far off the from-to line as curve does,
	/// since the curve reaches half the control's offset there.
	/// </summary>
	public static Vector3 Control( Vector3 from, Vector3 to, Vector3 curve ) {
		// Direction to final target
		Vector3 targetDirection = Vector3.Normalize(to - from);
		// Project direction mid point on target direction
		float projLength = Vector3.Dot(targetDirection, curve - from);
		Vector3 projMidPoint = from + targetDirection * projLength;
		// Push mid point to get control point
		Vector3 dir = curve - projMidPoint;
		return projMidPoint + dir*2f;
	}

}
