using UnityEngine;

public static class Spline
{
    /// <summary>
    /// Control points for a Catmull-Rom path through points: the points with one extra point at each
    /// end, mirrored past the end point, so the path starts and ends on the given points.
    /// </summary>
    public static Vector3[] Wrap(Vector3[] points)
    {
        int n = points.Length;
        Vector3[] wrapped = new Vector3[n + 2];
        for (int i = 0; i < n; i++)
        {
            wrapped[i + 1] = points[i];
        }
        wrapped[0] = points[0] + (points[0] - points[1]);
        wrapped[n + 1] = points[n - 1] + (points[n - 1] - points[n - 2]);
        return wrapped;
    }
}
