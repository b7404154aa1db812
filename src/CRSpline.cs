using UnityEngine;

/// <summary>
/// Catmull-Rom path over control points from Spline.Wrap; t runs 0..1 over the whole path.
/// </summary>
public static class CRSpline
{
    /// <summary>
    /// Derivative of the path at t (clamped to 0..1), which gives its direction there.
    /// </summary>
    public static Vector3 Velocity(Vector3[] pts, float t)
    {
        int sections = pts.Length - 3;
        t = Mathf.Clamp01(t);
        int i = Mathf.Min((int)(t * sections), sections - 1);
        float u = t * sections - i;

        Vector3 a = pts[i];
        Vector3 b = pts[i + 1];
        Vector3 c = pts[i + 2];
        Vector3 d = pts[i + 3];

        // d/du of 0.5 * (2b + (c - a) u + (2a - 5b + 4c - d) u^2 + (3b - a - 3c + d) u^3), times
        // sections for d/dt.
        return 0.5f * sections * ((c - a) + 2f * u * (2f * a - 5f * b + 4f * c - d) + 3f * u * u * (3f * b - a - 3f * c + d));
    }
}
