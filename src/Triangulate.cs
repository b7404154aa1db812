/*
 * Splits a simple polygon into triangles by ear clipping on X and Y, ignoring Z. Points uses Area
 * to find the winding and walks a ring of indices V. At each step it asks Snip whether three
 * consecutive vertices form a convex corner containing no other vertex. Each such ear is emitted
 * and its middle vertex removed. The result is a flat array of indices into the input list, three
 * per triangle.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Triangulate {

    public static int[] Points ( List<Vector3> points ) {

        List<int> indices = new List<int>();

        if ( points.Count < 3 ) {
            return indices.ToArray();
        }

        int n = points.Count;

        int[] V = new int[n];
        // A positive signed area means counter-clockwise order; a clockwise polygon is walked in
        // reverse so Snip's convexity test works either way.
        if ( 0.0f < Area(points) ) {
            for ( int v = 0; v < n; v++ ) {
                V[v] = v;
            }
        } else {
            for ( int v = 0; v < n; v++ ) {
                V[v] = (n - 1) - v;
            }
        }

        int nv = n;

        // This guard ends the loop if two full passes around the remaining ring find no ear, as
        // with a self-intersecting or degenerate polygon. The triangles found so far are then
        // returned.
        int count = 2 * nv;
        int m = 0;
        for ( int v = nv - 1; nv > 2; ) {
            if ( 0 >= count-- ) {
                return indices.ToArray();
            }

            int a, b, c;

            int u = v;
            if ( nv <= u ) {
                u = 0;
            }
            v = u + 1;
            if ( nv <= v ) {
                v = 0;
            }
            int w = v + 1;
            if ( nv <= w ) {
                w = 0;
            }

            if ( Snip(points, u, v, w, nv, V) ) {
                a = V[u]; b = V[v]; c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                m++;
                for ( int s = v, t = v + 1; t < nv; s++, t++ ) {
                    V[s] = V[t];
                }
                nv--;
                count = 2 * nv;
            }
        }

        // Reversing the whole list flips both the order of the triangles and each triangle's
        // vertex order, e.g. a,b,c becomes c,b,a.
        indices.Reverse();

        return indices.ToArray();
    }

    public static float Area ( List<Vector3> points ) {
        int n = points.Count;
        float A = 0.0f;
        for ( int p = n - 1, q = 0; q < n; p = q++ ) {
            Vector3 pP = points[p];
            Vector3 pQ = points[q];
            A += pP.x * pQ.y - pQ.x * pP.y;
        }
        return (A * 0.5f);
    }

    private static bool Snip ( List<Vector3> points, int u, int v, int w, int n, int[] V ) {
        int p;

        Vector3 A = points[V[u]];
        Vector3 B = points[V[v]];
        Vector3 C = points[V[w]];

        // A cross product below epsilon means the corner is reflex or collinear, so it cannot be
        // an ear.
        if ( Mathf.Epsilon > ((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x)) ) {
            return false;
        }

        for ( p = 0; p < n; p++ ) {
            if ( (p == u) || (p == v) || (p == w) ) {
                continue;
            }
            Vector3 P = points[V[p]];
            if ( InsideTriangle(A, B, C, P) ) {
                return false;
            }
        }

        return true;
    }

    private static bool InsideTriangle ( Vector2 A, Vector2 B, Vector2 C, Vector2 P ) {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
}
