// Stand-in for UnityEngine.Object: identity, fake null after Destroy, Find, Instantiate (deep clone), ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal int id = ++World.nextId;
        [NonSerialized] string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return Alive(o); }

        public override bool Equals(object other)
        {
            if (other == null) return !Alive(this);
            var o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode() { return id; }

        // ---- destroy ----
        public static void Destroy(Object obj) { DestroyImmediate(obj); }

        /// <summary>
        /// A delay of zero or less destroys the object at once here. Unity defers even a plain
        /// Destroy to the end of the current frame, so in this stub code later in the same frame
        /// already sees the object as null.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (t <= 0f) { DestroyImmediate(obj); return; }
            if (Alive(obj)) World.delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go) go.DestroyGameObject();
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                c.DestroyComponent();
            }
            else obj.destroyed = true;
        }

        // ---- find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Found(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Found(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type) { return Found(type).ToArray(); }

        static IEnumerable<Object> Found(Type type)
        {
            foreach (var go in World.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.comps)
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        /// <summary>Plain (non scene) objects are copied field by field.</summary>
        protected virtual Object CloneAsset()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++World.nextId;
            return o;
        }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var a = original.CloneAsset();
                a.name = original.name + "(Clone)";
                return a;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var building = World.building;
            World.building = true; // no messages while the copy is made
            GameObject root;
            try
            {
                root = CloneTree(srcGo, null, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            }
            finally { World.building = building; }
            root.name = srcGo.name + "(Clone)";
            var rt = root.transform;
            var srcT = srcGo.transform;
            if (pos.HasValue)
            {
                rt.SetParentRaw(parent);
                rt.position = pos.Value;
                rt.rotation = rot.Value;
            }
            else if (parent != null && worldStays)
            {
                var wp = srcT.position; var wr = srcT.rotation;
                rt.SetParentRaw(parent);
                rt.position = wp; rt.rotation = wr;
            }
            else rt.SetParentRaw(parent);
            if (parent != null && parent.gameObject.isAsset) root.MakeAsset();
            if (!World.building && !root.isAsset)
            {
                var before = Lifecycle.Snapshot(root).Select(p => new KeyValuePair<GameObject, bool>(p.Key, false)).ToList();
                Lifecycle.Apply(before);
            }
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.activeSelfFlag = src.activeSelfFlag;
            go.tagName = src.tagName;
            go.layer = src.layer;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
            go.transform.SetParentRaw(parent);
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = go.AddComponent(c.GetType());
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (var k in src.transform.kids) CloneTree(k.gameObject, go.transform, map, pairs);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Fields Unity would serialize: stand-in fields unless [NonSerialized]; game fields if public or [SerializeField] and of a serializable type.</summary>
        internal static FieldInfo[] CopiedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (stub) { list.Add(f); continue; }
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!JsonUtility.IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fs = list.ToArray();
            fieldCache[type] = fs;
            return fs;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in CopiedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null here. Unity's serializer has no null for fields of a
            // serializable class, array or list type, so on Instantiate such a field comes back as
            // an empty instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            // The copy keeps the value's runtime type here. Without SerializeReference, Unity
            // stores a plain serializable class field as its declared type, so a derived instance
            // would come back as the base type there.
            if (depth < 8 && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); } catch { n = RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }

    /// <summary>Data asset; Resources.Load fills its fields from JSON.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable is sent here, unlike Unity, which calls both when a
            // ScriptableObject is created.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
