// Stand-in for the Unity player loop: the world, scene build, frames, messages, logging and reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Control surface used by host/ and tests/.</summary>
    public static class Engine
    {
        public static float FixedStep = 1f / 30f;
        public static Action<string> Log = s => Console.WriteLine(s);

        /// <summary>Empty world and static state of a fresh process (settings of Engine, Application and Screen stay).</summary>
        public static void Reset()
        {
            foreach (var go in World.objects.ToArray()) go.MarkDestroyed();
            ResetStatics();
            World.Clear();
            Time.Clear();
            Input.Clear();
            Resources.ClearCache();
            PlayerPrefs.Unload();
        }

        public static void BeginScene() { World.building = true; }

        public static void EndScene()
        {
            World.building = false;
            foreach (var go in World.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.comps.ToArray())
                {
                    if (!go.activeInHierarchy) break;
                    Lifecycle.Wake(c);
                }
            }
        }

        public static void Frame()
        {
            World.frame++;
            Time.Advance(FixedStep);
            World.RunDelayedDestroys();
            Physics.Step(FixedStep);
            foreach (var mb in World.behaviours.ToArray())
            {
                if (mb.started || !mb.CanRun) continue;
                mb.started = true;
                Lifecycle.Send(mb, "Start");
            }
            foreach (var mb in World.behaviours.ToArray())
                if (mb.started && mb.CanRun) Lifecycle.Send(mb, "Update");
            Coroutine.ResumeAll();
            foreach (var mb in World.behaviours.ToArray())
                if (mb.started && mb.CanRun) Lifecycle.Send(mb, "LateUpdate");
            foreach (var c in World.components.ToArray())
                if (!c.destroyed && c.enabledSent) c.EngineTick(FixedStep);
            Input.Clear();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FixedStep);
            if (n < 1 && seconds > 0) n = 1;
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Sends a message (OnApplicationPause(bool), OnApplicationFocus(bool), OnApplicationQuit()) to every active MonoBehaviour.</summary>
        public static void Send(string message, params object[] args)
        {
            foreach (var mb in World.behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) Lifecycle.Send(mb, message, args);
        }

        /// <summary>Logs an exception as a callback's would be (also used by the host's calls).</summary>
        public static void LogException(string where, Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Log("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message);
            string st = e.StackTrace;
            if (string.IsNullOrEmpty(st)) return;
            var lines = st.Split('\n');
            string first = lines[0];
            foreach (var l in lines) if (!l.TrimStart().StartsWith("at System.")) { first = l; break; }
            Log("  " + first.Trim());
        }

        /// <summary>Runs the static constructor's code again (ConstructorInfo.Invoke does not re-run it on .NET).</summary>
        static void RerunTypeInitializer(Type t)
        {
            var dm = new System.Reflection.Emit.DynamicMethod("cctor_" + t.Name, null, Type.EmptyTypes, typeof(Engine).Module, true);
            var il = dm.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Ldc_I8, (long)t.TypeInitializer.MethodHandle.GetFunctionPointer());
            il.Emit(System.Reflection.Emit.OpCodes.Conv_I);
            il.EmitCalli(System.Reflection.Emit.OpCodes.Calli, CallingConventions.Standard, null, Type.EmptyTypes, null);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            ((Action)dm.CreateDelegate(typeof(Action)))();
        }

        static void ResetStatics()
        {
            var asm = typeof(Engine).Assembly;
            var keep = new HashSet<Type> { typeof(Engine), typeof(Application), typeof(Screen), typeof(WWW) };
            var types = new List<Type>();
            foreach (var t in asm.GetTypes())
            {
                if (keep.Contains(t) || t.Name.StartsWith("<PrivateImplementationDetails>")) continue;
                if (t.IsGenericTypeDefinition) continue;
                types.Add(t);
            }
            // closed generic types used as bases (Singleton<T>)
            foreach (var t in asm.GetTypes())
                for (var b = t.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && !b.ContainsGenericParameters && b.Assembly == asm && !types.Contains(b)) types.Add(b);
            foreach (var t in types)
            {
                var fields = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (fields.Length == 0) continue;
                foreach (var f in fields)
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    try { f.SetValue(null, f.FieldType.IsValueType ? RuntimeHelpers.GetUninitializedObject(f.FieldType) : null); }
                    catch { }
                }
                if (t.TypeInitializer == null || t.IsGenericType) continue; // shared generic code needs its context: zeroed only
                try { RerunTypeInitializer(t); }
                catch (Exception e) { LogException(t.Name + ".cctor", e); }
            }
        }
    }

    /// <summary>The scene: objects and components in creation order.</summary>
    internal static class World
    {
        internal static bool building;
        internal static int frame;
        internal static int nextId;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();

        internal static void Clear()
        {
            building = false;
            frame = 0;
            objects = new List<GameObject>();
            components = new List<Component>();
            behaviours = new List<MonoBehaviour>();
            delayedDestroys = new List<KeyValuePair<float, Object>>();
            Coroutine.all = new List<Coroutine>();
        }

        internal static void RunDelayedDestroys()
        {
            if (delayedDestroys.Count == 0) return;
            foreach (var p in delayedDestroys.ToArray())
                if (Time.time >= p.Key)
                {
                    delayedDestroys.Remove(p);
                    Object.DestroyImmediate(p.Value);
                }
        }
    }

    /// <summary>Messages by reflection (private methods too) and the Awake/OnEnable/OnDisable bookkeeping.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            if (cache.TryGetValue(key, out var m)) return m;
            m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (cand.Name == name && cand.GetParameters().Length <= 1 && !cand.ContainsGenericParameters) { m = cand; break; }
                if (m != null) break;
            }
            cache[key] = m;
            return m;
        }

        /// <summary>Calls the method if the component has it; exceptions are logged. Returns whether it exists.</summary>
        internal static bool Send(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] a;
            if (ps.Length == 0) a = null;
            else
            {
                object v = args != null && args.Length > 0 ? args[0] : null;
                if (v != null && !ps[0].ParameterType.IsInstanceOfType(v))
                {
                    try { v = Convert.ChangeType(v, ps[0].ParameterType); } catch { return false; }
                }
                if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
                a = new[] { v };
            }
            try
            {
                var r = m.Invoke(c, a);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (Exception e)
            {
                Engine.LogException(c.GetType().Name + "." + name, e);
            }
            return true;
        }

        internal static void Wake(Component c)
        {
            if (c.destroyed || World.building || c.go == null || c.go.isAsset) return;
            if (!c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
            }
            if (!c.destroyed && !c.enabledSent && c.EnabledFlag && c.go.activeInHierarchy)
            {
                c.enabledSent = true;
                c.EngineEnable();
            }
        }

        internal static void Sleep(Component c, bool objectDeactivated)
        {
            if (c.enabledSent)
            {
                c.enabledSent = false;
                c.EngineDisable();
            }
            if (objectDeactivated && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        /// <summary>Snapshot of activeInHierarchy for a subtree, before a change.</summary>
        internal static List<KeyValuePair<GameObject, bool>> Snapshot(GameObject root)
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            Collect(root.transform, list);
            return list;
        }

        static void Collect(Transform t, List<KeyValuePair<GameObject, bool>> list)
        {
            list.Add(new KeyValuePair<GameObject, bool>(t.gameObject, t.gameObject.activeInHierarchy));
            foreach (var k in t.kids) Collect(k, list);
        }

        /// <summary>Sends OnEnable/Awake or OnDisable to the objects whose activeInHierarchy changed.</summary>
        internal static void Apply(List<KeyValuePair<GameObject, bool>> before)
        {
            if (World.building) return;
            foreach (var p in before)
            {
                var go = p.Key;
                if (go.destroyed || go.isAsset) continue;
                bool now = go.activeInHierarchy;
                if (now && !p.Value)
                {
                    foreach (var c in go.comps.ToArray())
                    {
                        if (!go.activeInHierarchy) break;
                        Wake(c);
                    }
                }
                else if (!now && p.Value)
                {
                    foreach (var c in go.comps.ToArray()) Sleep(c, true);
                }
            }
        }
    }

    /// <summary>Debug.Log and co. print through Engine.Log.</summary>
    public static class Debug
    {
        public static void Log(object message) { Engine.Log(Str(message)); }
        /// <summary>
        /// The context argument is ignored here; Unity uses it to pick out that object when the
        /// message is clicked in the editor console.
        /// </summary>
        public static void Log(object message, Object context) { Engine.Log(Str(message)); }
        /// <summary>
        /// Warnings and errors become plain text with a prefix on the one Engine.Log sink in this
        /// stub, while Unity keeps them apart as separate log types.
        /// </summary>
        public static void LogWarning(object message) { Engine.Log("Warning: " + Str(message)); }
        public static void LogWarning(object message, Object context) { Engine.Log("Warning: " + Str(message)); }
        public static void LogError(object message) { Engine.Log("Error: " + Str(message)); }
        public static void LogError(object message, Object context) { Engine.Log("Error: " + Str(message)); }
        public static void LogFormat(string format, params object[] args) { Engine.Log(string.Format(format, args)); }
        public static void LogException(Exception exception) { Engine.Log("Exception: " + exception); }
        static string Str(object o) { return o == null ? "Null" : o.ToString(); }
    }
}
