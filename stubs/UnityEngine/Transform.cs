// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, real hierarchy math.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale in a parent/children hierarchy.</summary>
    public class Transform : Component
    {
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return par is null ? lp : par.localToWorldMatrix.MultiplyPoint3x4(lp); }
            set { lp = par is null ? value : par.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return par is null ? lr : par.rotation * lr; }
            set { lr = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Matrix4x4 localToWorldMatrix => par is null ? Matrix4x4.TRS(lp, lr, ls) : par.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Translate(Vector3 translation) => position += rotation * translation;

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (!(p is null)) { var s = p.lossyScale; ls = new Vector3(Div(wsc.x, s.x), Div(wsc.y, s.y), Div(wsc.z, s.z)); }
                else ls = wsc;
            }
            if (was != go.activeInHierarchy) { if (was) go.Deactivate(); else go.Activate(); }
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        /// <summary>The place among the parent's children (0 for a root).</summary>
        public int GetSiblingIndex() => par is null ? 0 : par.kids.IndexOf(this);
        /// <summary>Moves this transform to that place among the parent's children.</summary>
        public void SetSiblingIndex(int index)
        {
            // A root is not moved here, whereas Unity reorders root objects within the scene.
            if (par is null) return;
            par.kids.Remove(this);
            par.kids.Insert(Mathf.Clamp(index, 0, par.kids.Count), this);
        }
        /// <summary>A child by name, or a path "a/b" through children.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform f = null;
                foreach (var k in t.kids) if (k.go.name == part) { f = k; break; }
                if (f is null) return null;
                t = f;
            }
            return t;
        }

        /// <summary>Swaps this transform for another (e.g. a RectTransform) keeping hierarchy and local values.</summary>
        internal void MoveTo(Transform n)
        {
            n.go = go; n.lp = lp; n.lr = lr; n.ls = ls; n.par = par; n.kids = kids;
            if (!(par is null)) par.kids[par.kids.IndexOf(this)] = n;
            foreach (var k in kids) k.par = n;
            go.comps[0] = n;
            kids = new List<Transform>(); par = null; destroyed = true;
        }
    }

    /// <summary>UI transform: plain state; anchoredPosition is the local x/y (no layout).</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
