// Stand-in for Component, Behaviour and MonoBehaviour: lookups, enabled, coroutines, print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledSent;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.tr; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string tag) { return go != null && go.CompareTag(tag); }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        // engine hooks
        internal virtual bool EnabledFlag { get { return true; } }
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineTick(float dt) { }

        internal void DestroyComponent()
        {
            if (go != null && go.activeInHierarchy) Lifecycle.Sleep(this, true);
            if (awoken && this is MonoBehaviour) { awoken = false; Lifecycle.Send(this, "OnDestroy"); }
            destroyed = true;
            World.components.Remove(this);
            if (this is MonoBehaviour mb) { World.behaviours.Remove(mb); mb.StopAllCoroutines(); }
            if (go != null) go.comps.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        internal override bool EnabledFlag { get { return m_Enabled; } }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (destroyed || go == null || World.building || !awoken || !go.activeInHierarchy) return;
                if (value) Lifecycle.Wake(this);
                else Lifecycle.Sleep(this, false);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        internal bool CanRun { get { return !destroyed && awoken && enabledSent && go.activeInHierarchy; } }

        internal override void EngineAwake() { Lifecycle.Send(this, "Awake"); }
        internal override void EngineEnable() { Lifecycle.Send(this, "OnEnable"); }
        internal override void EngineDisable() { Lifecycle.Send(this, "OnDisable"); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        /// <summary>
        /// An unknown method name gives null silently here, where Unity logs an error.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Lifecycle.Find(GetType(), methodName);
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Coroutine.all.ToArray()) if (c.owner == this && c.root == routine) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutine.all.ToArray()) if (c.owner == this) c.Stop();
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
