// Stand-in for the Unity engine (UnityEngine): renderers, materials, meshes, sprites, particles; plain, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Bounds from the MeshFilter's mesh (or the sprite) through the transform; materials as Unity hands them out.</summary>
    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        bool _instanced;

        public Material[] sharedMaterials { get { return (Material[])_materials.Clone(); } set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; } }
        public Material sharedMaterial { get { return _materials.Length > 0 ? _materials[0] : null; } set { sharedMaterials = new[] { value }; } }
        // Reading materials gives this renderer its own copies once, as Unity does.
        public Material[] materials
        {
            get
            {
                if (!_instanced) { _materials = Array.ConvertAll(_materials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }); _instanced = true; }
                return (Material[])_materials.Clone();
            }
            set { sharedMaterials = value; _instanced = true; }
        }
        public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set { materials = new[] { value }; } }

        internal virtual Bounds LocalBounds(out bool has) { var f = GetComponent<MeshFilter>(); has = f != null && f.sharedMesh != null; return has ? f.sharedMesh.bounds : default(Bounds); }
        public Bounds bounds { get { bool has; var b = LocalBounds(out has); return has ? Geo.Transform(b, transform.localToWorldMatrix) : new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        internal override Bounds LocalBounds(out bool has) { has = sprite != null; return has ? sprite.bounds : default(Bounds); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, whereas Unity's Shader.Find returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        /// <summary>
        /// The shader argument is ignored and not kept, whereas in Unity it becomes the material's
        /// shader.
        /// </summary>
        public Material(Shader shader) { name = ""; }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>Vertex data and submeshes; bounds follow the vertices.</summary>
    public class Mesh : Object
    {
        /// <summary>
        /// These arrays are plain fields, so changing an element of the array you read changes the
        /// mesh at once, whereas Unity's mesh getters return copies that must be assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        List<int[]> _subs = new List<int[]> { new int[0] };

        public Mesh() { name = ""; }
        public int subMeshCount
        {
            get { return _subs.Count; }
            set { while (_subs.Count < value) _subs.Add(new int[0]); if (value < _subs.Count) _subs.RemoveRange(value, _subs.Count - value); }
        }
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in _subs) all.AddRange(s); return all.ToArray(); }
            set { _subs = new List<int[]> { (int[])value.Clone() }; }
        }
        public void SetTriangles(int[] triangles, int submesh) { if (submesh >= subMeshCount) subMeshCount = submesh + 1; _subs[submesh] = (int[])triangles.Clone(); }
        public int[] GetTriangles(int submesh) { return (int[])_subs[submesh].Clone(); }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; _subs = new List<int[]> { new int[0] }; }

        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return default(Bounds);
                var b = new Bounds(vertices[0], Vector3.zero);
                foreach (var v in vertices) b.Encapsulate(v);
                return b;
            }
        }

        /// <summary>Concatenates the parts, each through its matrix; one submesh per part unless merged.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var c = new List<Color>();
            var subs = new List<int[]>(); var merged = new List<int>();
            bool hasN = false, hasU = false, hasC = false;
            foreach (var ci in combine) if (ci.mesh != null) { hasN |= ci.mesh.normals.Length > 0; hasU |= ci.mesh.uv.Length > 0; hasC |= ci.mesh.colors.Length > 0; }
            foreach (var ci in combine)
            {
                var m = ci.mesh;
                if (m == null) continue;
                int start = v.Count, count = m.vertices.Length;
                for (int i = 0; i < count; i++)
                {
                    v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.vertices[i]) : m.vertices[i]);
                    if (hasN) n.Add(i < m.normals.Length ? (useMatrices ? ci.transform.MultiplyVector(m.normals[i]).normalized : m.normals[i]) : Vector3.zero);
                    if (hasU) u.Add(i < m.uv.Length ? m.uv[i] : Vector2.zero);
                    if (hasC) c.Add(i < m.colors.Length ? m.colors[i] : Color.white);
                }
                int[] t = Array.ConvertAll(m.GetTriangles(ci.subMeshIndex), i => i + start);
                if (mergeSubMeshes) merged.AddRange(t); else subs.Add(t);
            }
            vertices = v.ToArray(); normals = n.ToArray(); uv = u.ToArray(); colors = c.ToArray();
            if (mergeSubMeshes) subs.Add(merged.ToArray());
            _subs = subs.Count > 0 ? subs : new List<int[]> { new int[0] };
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Reading mesh gives the shared mesh itself here, whereas in Unity the first read clones
        /// the shared mesh for this filter.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    /// <summary>A quad over its rect of the texture, around its pivot.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Vector2[] vertices { get; private set; }
        public Vector2[] uv { get; private set; }
        public ushort[] triangles { get; private set; }
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Sprite { texture = texture, name = texture != null ? texture.name : "" };
            float w = rect.width / pixelsPerUnit, h = rect.height / pixelsPerUnit, l = -pivot.x * w, b = -pivot.y * h;
            s.vertices = new[] { new Vector2(l, b), new Vector2(l, b + h), new Vector2(l + w, b + h), new Vector2(l + w, b) };
            float tw = texture != null && texture.width > 0 ? texture.width : rect.width, th = texture != null && texture.height > 0 ? texture.height : rect.height;
            float u0 = rect.x / tw, v0 = rect.y / th, u1 = (rect.x + rect.width) / tw, v1 = (rect.y + rect.height) / th;
            s.uv = new[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
            s.triangles = new ushort[] { 0, 1, 2, 2, 3, 0 };
            s.bounds = new Bounds(new Vector3(l + w / 2, b + h / 2, 0), new Vector3(w, h, 0));
            return s;
        }
    }

    /// <summary>A particle system with no live particles.</summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Color startColor;
        }
        public int maxParticles = 1000;
        public Color startColor = Color.white;
        /// <summary>
        /// This always returns 0, and SetParticles below stores nothing, whereas Unity fills the
        /// array with live particles and returns their count.
        /// </summary>
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
    }

    static class Geo
    {
        // The world box around a local box's eight corners.
        internal static Bounds Transform(Bounds b, Matrix4x4 m)
        {
            Vector3 c = b.center, e = b.extents;
            var r = new Bounds(m.MultiplyPoint3x4(c - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
                r.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return r;
        }
    }
}
