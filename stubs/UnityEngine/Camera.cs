// Stand-in for the Unity engine (UnityEngine): cameras, screen and frustum math; plain, no rendering.
using System;

namespace UnityEngine
{
    public enum TransparencySortMode { Default, Orthographic = 2 }

    /// <summary>Screen size: 1280x720.</summary>
    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280x720 whatever the display, while Unity reports the real window
        /// size. All of Camera's projection math here rests on these two numbers.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    /// <summary>A perspective camera looking along its transform's forward; projection math from the Screen size.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public TransparencySortMode transparencySortMode;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Half size of the view at distance 1.
        Vector2 Half { get { float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); return new Vector2(h * Screen.width / Screen.height, h); } }
        Vector2 Ndc(Vector3 p) { return new Vector2(p.x / Screen.width * 2f - 1f, p.y / Screen.height * 2f - 1f); }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 n = Ndc(p), h = Half;
            return transform.position + transform.rotation * new Vector3(n.x * h.x * p.z, n.y * h.y * p.z, p.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector2 n = Ndc(p), h = Half;
            Quaternion r = transform.rotation;
            Vector3 d = new Vector3(n.x * h.x, n.y * h.y, 1f);
            return new Ray(transform.position + r * (d * nearClipPlane), r * d);
        }

        // Left, right, bottom, top, near, far; normals point inside.
        internal Plane[] FrustumPlanes()
        {
            Vector3 pos = transform.position;
            Quaternion r = transform.rotation;
            Vector2 h = Half;
            Vector3 fwd = r * Vector3.forward;
            var planes = new Plane[6];
            planes[0] = new Plane(r * new Vector3(1, 0, h.x).normalized, pos);
            planes[1] = new Plane(r * new Vector3(-1, 0, h.x).normalized, pos);
            planes[2] = new Plane(r * new Vector3(0, 1, h.y).normalized, pos);
            planes[3] = new Plane(r * new Vector3(0, -1, h.y).normalized, pos);
            planes[4] = new Plane(fwd, pos + fwd * nearClipPlane);
            planes[5] = new Plane(-fwd, pos + fwd * farClipPlane);
            return planes;
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.FrustumPlanes(); }

        /// <summary>True unless the box lies wholly behind one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (var p in planes)
            {
                Vector3 n = p.normal;
                float r = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
