using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Triangulates a terrain polygon for JTbTerrain and reports its winding.
/// </summary>
public static class JTbTriangulator
{
    /// <summary>
    /// clockwise is true for a positive Triangulate.Area in x/y, the sense JTbTerrain reads it in: with
    /// it, outline normals and collider faces point out of the shape.
    /// </summary>
    public static int[] Triangulate(Vector3[] vertices, out bool clockwise)
    {
        var points = new List<Vector3>(vertices);
        clockwise = global::Triangulate.Area(points) > 0f;
        return global::Triangulate.Points(points);
    }
}
