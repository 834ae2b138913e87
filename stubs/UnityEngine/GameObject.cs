// Stand-in for UnityEngine.GameObject: components, name, tag, layer, active self / in hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> comps = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool activeSelfFlag = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal string tagName = "Untagged";

        /// <summary>
        /// Any int is accepted as a layer here, unlike Unity, which requires a value from 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            World.objects.Add(this);
            tr = new Transform();
            Attach(tr);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken as a tag in this stub; Unity rejects a tag that is not defined in
        /// the tag manager.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        public bool CompareTag(string tag) { return tagName == tag; }
        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfFlag) return false;
                var p = tr == null ? null : tr.par;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfFlag == value) return;
            var before = Lifecycle.Snapshot(this);
            activeSelfFlag = value;
            Lifecycle.Apply(before);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform))
            {
                if (tr is RectTransform) return tr;
                var rt = new RectTransform();
                tr.MoveTo(rt);
                comps[comps.IndexOf(tr)] = rt;
                World.components.Remove(tr);
                tr.destroyed = true;
                tr = rt;
                rt.go = this;
                if (!isAsset) World.components.Add(rt);
                return rt;
            }
            // RequireComponent and DisallowMultipleComponent are not honoured here, while Unity
            // adds the required components and refuses a disallowed duplicate.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!World.building && !isAsset && activeInHierarchy) Lifecycle.Wake(c);
            return c;
        }

        void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (isAsset) return;
            World.components.Add(c);
            if (c is MonoBehaviour mb) World.behaviours.Add(mb);
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in comps) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var t in InChildren<T>(tr, includeInactive)) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren<T>(tr, includeInactive).ToArray(); }

        static IEnumerable<T> InChildren<T>(Transform t, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) yield break;
            foreach (var c in t.gameObject.comps) if (!c.destroyed && c is T x) yield return x;
            foreach (var k in t.kids.ToArray())
                foreach (var x in InChildren<T>(k, includeInactive)) yield return x;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            // The whole name is compared as one string in this stub; Unity treats a name
            // containing '/' as a path and walks the hierarchy by it.
            foreach (var go in World.objects)
                if (!go.destroyed && go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        // ---- engine side ----
        internal void MakeAsset()
        {
            foreach (var t in tr.Subtree())
            {
                var go = t.gameObject;
                if (go.isAsset) continue;
                go.isAsset = true;
                World.objects.Remove(go);
                foreach (var c in go.comps)
                {
                    World.components.Remove(c);
                    if (c is MonoBehaviour mb) World.behaviours.Remove(mb);
                }
            }
        }

        internal void DestroyGameObject()
        {
            if (destroyed) return;
            var all = tr.Subtree().Select(t => t.gameObject).ToList();
            foreach (var go in all)
                if (go.activeInHierarchy)
                    foreach (var c in go.comps.ToArray()) Lifecycle.Sleep(c, true);
            foreach (var go in all)
                foreach (var c in go.comps.ToArray())
                    if (c.awoken && c is MonoBehaviour) { c.awoken = false; Lifecycle.Send(c, "OnDestroy"); }
            tr.SetParentRaw(null);
            foreach (var go in all) go.MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            World.objects.Remove(this);
            foreach (var c in comps)
            {
                c.destroyed = true;
                World.components.Remove(c);
                if (c is MonoBehaviour mb) { World.behaviours.Remove(mb); mb.StopAllCoroutines(); }
            }
        }
    }
}
