using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Triangulates a terrain polygon for JTbTerrain and reports its winding.
/// </summary>
public static class JTbTriangulator
{
    /// <summary>
    /// clockwise is true for a positive shoelace area in x/y, the sense JTbTerrain reads it in: with
    /// it, outline normals and collider faces point out of the shape.
    /// </summary>
    public static int[] Triangulate(Vector3[] vertices, out bool clockwise)
    {
        float area = 0f;
        for (int p = vertices.Length - 1, q = 0; q < vertices.Length; p = q++)
        {
            area += vertices[p].x * vertices[q].y - vertices[q].x * vertices[p].y;
        }
        clockwise = area > 0f;
        return global::Triangulate.Points(new List<Vector3>(vertices));
    }
}
