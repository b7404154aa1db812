// Stand-in for the Unity engine (UnityEngine): Instantiate's copy of an object tree, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies an object tree: game scripts' serialized fields (public or [SerializeField]) as Unity would,
    /// all fields of the engine's own (UnityEngine.*) types; references into the tree are remapped to the copies.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;
        static bool Engine(Type t) => t.Assembly == stubs && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        internal static T Instantiate<T>(T original, Transform parent, bool place, Vector3 pos, Quaternion rot) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var o = CloneObject(original, map);
                o.name = original.name + "(Clone)";
                return (T)o;
            }
            var root = CloneTree(src, map);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            root.name = src.name + "(Clone)";
            root.localActive = false;
            if (!(parent is null)) root.transform.SetParent(parent, false);
            if (place) { root.transform.position = pos; root.transform.rotation = rot; }
            root.localActive = src.localActive;
            if (root.activeInHierarchy) root.Activate();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s.name, false) { tag = s.tag, layer = s.layer, localActive = s.localActive };
            map[s] = g;
            foreach (var c in s.comps)
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                if (n is MonoBehaviour m) World.behaviours.Add(m);
                map[c] = n;
            }
            foreach (var k in s.transform.kids)
            {
                var kg = CloneTree(k.go, map);
                kg.transform.par = g.transform;
                g.transform.kids.Add(kg.transform);
            }
            return g;
        }

        static Object CloneObject(Object o, Dictionary<object, object> map)
        {
            var n = (Object)Activator.CreateInstance(o.GetType(), true);
            map[o] = n;
            CopyFields(o, n, map);
            return n;
        }

        static void CopyFields(object s, object d, Dictionary<object, object> map)
        {
            for (var t = s.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                bool all = Engine(t);
                foreach (var f in t.GetFields(DeclaredFields))
                {
                    if (t == typeof(Transform) && (f.Name == "par" || f.Name == "kids")) continue;
                    if (!all && !Serialized(f)) continue;
                    f.SetValue(d, Copy(f.GetValue(s), map, all));
                }
            }
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            // Any struct passes as serializable here and is copied whole, with all of its fields.
            // Unity serializes only its own built-in structs and structs marked [Serializable],
            // and only their serializable fields; other fields of a cloned struct come out as
            // defaults.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            // Nested containers such as List<List<int>>, or arrays of lists, pass this check here.
            // Unity does not serialize nested container types at all.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (Engine(t)) return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
            return t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static readonly Dictionary<Type, bool> refs = new Dictionary<Type, bool>();
        static bool HasRefs(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return false;
            if (refs.TryGetValue(t, out var r)) return r;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType || HasRefs(f.FieldType)) { r = true; break; }
            return refs[t] = r;
        }

        static object Copy(object v, Dictionary<object, object> map, bool all)
        {
            if (v == null || v is string || v is Type) return v;
            if (v.GetType().IsValueType)
            {
                if (!all || !HasRefs(v.GetType())) return v;
                var box = RuntimeHelpers.GetUninitializedObject(v.GetType());
                foreach (var f in v.GetType().GetFields(DeclaredFields)) f.SetValue(box, Copy(f.GetValue(v), map, true));
                return box;
            }
            if (map.TryGetValue(v, out var done)) return done;
            if (v is StateMachineBehaviour sm) return CloneObject(sm, map);
            if (v is Object) return v;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var p in d.GetInvocationList())
                    r = Delegate.Combine(r, p.Target != null && map.TryGetValue(p.Target, out var nt) ? Delegate.CreateDelegate(p.GetType(), nt, p.Method) : p);
                return r;
            }
            var t = v.GetType();
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, all), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Copy(e, map, all));
                return nl;
            }
            if (all && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in (IDictionary)v) nd[Copy(e.Key, map, all)] = Copy(e.Value, map, all);
                return nd;
            }
            bool eng = Engine(t);
            if (eng || (!all && SerializableType(t)))
            {
                // One [Serializable] class instance reached from two fields, or through a cycle,
                // becomes a single shared copy here through map, and a null field of such a class
                // stays null. Unity copies these classes by value, so each field gets its own
                // instance, and it fills a null field with a new instance.
                object n = eng ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
