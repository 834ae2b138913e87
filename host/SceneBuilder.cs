using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code: only the objects, names, tags, children, components and
/// serialized values the scripts look up or bind, then fills every other serialized reference
/// with a blank placeholder (as an empty slot in the editor would have been filled).
/// </summary>
public static partial class SceneBuilder
{
    static readonly List<GameObject> roots = new List<GameObject>();
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

    public static void Build()
    {
        roots.Clear();
        Physics.gravity = new Vector3(0, -120f, 0);
        KnifesJsonParametrs.RemoteUrl = Environment.GetEnvironmentVariable("KNIFE_PARAMS_URL") ?? "http://127.0.0.1:8790/Knifes/KnifesParametrs.txt";
        RemoteDate.NtpHost = "127.0.0.1";

        // Awake runs in creation order: GameManager.Awake loads the shop and the achievements
        // through ShopManager/AchivmentsManager, whose own Awake must have found GameManager.
        BuildServices();
        BuildGameManager();
        BuildGui();
        BuildShop();
        BuildAchievements();
        BuildDailyPrize();
        BuildWorld();
        BuildModes();
        BuildWeapons();
        BuildExtras();
        BuildCloud();
        BuildShops();
        BuildPrizes();
        Fill();
    }

    /// <summary>Every component under the objects the builder made (active or not).</summary>
    public static IEnumerable<Component> AllComponents()
    {
        List<Component> list = new List<Component>();
        foreach (GameObject r in roots.ToArray())
            if (r != null) Collect(r.transform, list);
        return list;
    }

    static void Collect(Transform t, List<Component> list)
    {
        list.AddRange(t.gameObject.GetComponents<Component>());
        foreach (Transform c in t) Collect(c, list);
    }

    #region Helpers

    static GameObject Go(string name, Transform parent = null, bool active = true, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        else roots.Add(go);
        if (tag != null) go.tag = tag;
        if (!active) go.SetActive(false);
        return go;
    }

    static GameObject Go(string name, Component parent, bool active = true, string tag = null)
    {
        return Go(name, parent.transform, active, tag);
    }

    static GameObject Go(string name, GameObject parent, bool active = true, string tag = null)
    {
        return Go(name, parent.transform, active, tag);
    }

    static RectTransform Ui(string name, Transform parent, bool active = true)
    {
        GameObject go = Go(name, parent, active);
        RectTransform rt = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
        return rt;
    }

    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        Text t = Go(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(string name, Transform parent, bool active = true)
    {
        return Go(name, parent, active).AddComponent<Image>();
    }

    /// <summary>Adds a game component by its type name.</summary>
    static Component Add(GameObject go, string typeName)
    {
        return go.AddComponent(GameType(typeName));
    }

    static Type GameType(string name)
    {
        return typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
    }

    static FieldInfo FindField(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All);
            if (f != null) return f;
        }
        return null;
    }

    /// <summary>Sets a serialized field (usually private) as the inspector would.</summary>
    static void Set(object target, string field, object value)
    {
        FieldInfo f = FindField(target.GetType(), field);
        if (f == null) { Engine.Log("SceneBuilder: no field " + target.GetType().Name + "." + field); return; }
        if (value != null && f.FieldType.IsArray && value is IList && !f.FieldType.IsInstanceOfType(value))
        {
            IList src = (IList)value;
            Array arr = Array.CreateInstance(f.FieldType.GetElementType(), src.Count);
            for (int i = 0; i < src.Count; i++) arr.SetValue(Convert(src[i], f.FieldType.GetElementType()), i);
            value = arr;
        }
        else value = Convert(value, f.FieldType);
        f.SetValue(target, value);
    }

    /// <summary>Lets a GameObject/Component stand for the Transform, GameObject or component wanted.</summary>
    static object Convert(object v, Type want)
    {
        if (v == null || want.IsInstanceOfType(v)) return v;
        GameObject go = v is GameObject ? (GameObject)v : v is Component ? ((Component)v).gameObject : null;
        if (go != null)
        {
            if (want == typeof(GameObject)) return go;
            if (want == typeof(Transform)) return go.transform;
            if (typeof(Component).IsAssignableFrom(want)) return go.GetComponent(want);
        }
        if (want == typeof(float)) return System.Convert.ToSingle(v);
        return v;
    }

    static AnimationCurve Linear(float seconds = 1f)
    {
        return new AnimationCurve(new Keyframe(0, 0), new Keyframe(seconds, 1));
    }

    /// <summary>An animator whose states are entered by the triggers of the same name.</summary>
    static Animator Anim(GameObject go, params string[] states)
    {
        Animator a = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        foreach (string s in states) a.AddState(s);
        return a;
    }

    /// <summary>
    /// A pop-up: inactive at start; the "exit" trigger plays a short closing state whose end
    /// deactivates the object (DisableAnimatorGameObject), as the game's pop-ups do.
    /// </summary>
    static GameObject PopUp(string name, Transform parent)
    {
        GameObject go = Go(name, parent, false);
        go.AddComponent<RectTransform>();
        Animator a = go.AddComponent<Animator>();
        a.AddState("enter");
        a.AddState("exit", 0.3f, "closed").behaviours.Add(ScriptableObject.CreateInstance<DisableAnimatorGameObject>());
        a.AddState("closed");
        return go;
    }

    #endregion

    #region Generic filling

    static bool IsSerialized(FieldInfo f)
    {
        if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
        if (f.IsDefined(typeof(HideInInspector), false)) return false;
        return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
    }

    static bool IsPopUpName(string n)
    {
        n = n.ToLowerInvariant();
        return n.StartsWith("popup");
    }

    /// <summary>
    /// Every serialized reference still empty gets a blank placeholder: an object/component of
    /// that type under the component's object (game components that the scene already has are
    /// reused), an empty array one blank element, an empty curve a linear 0..1 curve, a null
    /// serializable class a new instance.
    /// </summary>
    static void Fill()
    {
        HashSet<Component> done = new HashSet<Component>();
        bool more = true;
        while (more)
        {
            more = false;
            foreach (Component c in AllComponents().ToList())
            {
                if (done.Contains(c)) continue;
                done.Add(c);
                more = true;
                if (c is MonoBehaviour && !(c.GetType().Namespace ?? "").StartsWith("UnityEngine"))
                    FillObject(c, PlaceholderParent(c), 0);
            }
        }
        foreach (Component c in AllComponents().ToList())
        {
            // Game scripts look up their own Animator freely; an animator with no states only
            // records triggers.
            if (c is MonoBehaviour && c.GetType().Assembly == typeof(GameManager).Assembly
                && !(c.GetType().Namespace ?? "").StartsWith("UnityEngine") && c.GetComponent<Animator>() == null)
                c.gameObject.AddComponent<Animator>();
        }
    }

    /// <summary>Placeholders of managers that sit on always-active objects go under the window they serve.</summary>
    static GameObject PlaceholderParent(Component c)
    {
        if (c is GoldenShopControl) return goldenPanel.gameObject;
        if (c is ShopManager) return weaponsPanel.gameObject;
        if (c is AchivmentsManager) return achivPanel.gameObject;
        if (c is DailyPrizeControl) return dailyPanel.gameObject;
        if (c is GachaControl) return menuPanel.gameObject;
        if (c is GuiManager) return canvas;
        return c.gameObject;
    }

    static void FillObject(object target, GameObject owner, int depth)
    {
        if (depth > 3) return;
        List<FieldInfo> fields = new List<FieldInfo>();
        for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object)
             && t.Assembly == typeof(GameManager).Assembly && !(t.Namespace ?? "").StartsWith("UnityEngine"); t = t.BaseType)
            fields.AddRange(t.GetFields(All));
        foreach (FieldInfo f in fields)
        {
            if (!IsSerialized(f)) continue;
            Type ft = f.FieldType;
            object v = f.GetValue(target);
            if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); continue; }
            if (ft == typeof(AnimationCurve))
            {
                AnimationCurve curve = (AnimationCurve)v;
                if (curve == null || curve.length == 0) f.SetValue(target, Linear());
                continue;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
            {
                if ((UnityEngine.Object)v == null) f.SetValue(target, Blank(ft, f.Name, owner));
                continue;
            }
            if (ft.IsArray)
            {
                Type et = ft.GetElementType();
                Array arr = (Array)v;
                if (typeof(UnityEngine.Object).IsAssignableFrom(et))
                {
                    if (arr == null || arr.Length == 0)
                    {
                        arr = Array.CreateInstance(et, 1);
                        arr.SetValue(Blank(et, f.Name + "0", owner), 0);
                        f.SetValue(target, arr);
                    }
                }
                else if (arr == null) f.SetValue(target, Array.CreateInstance(et, 0));
                continue;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v == null) f.SetValue(target, Activator.CreateInstance(ft));
                continue;
            }
            if (ft.IsClass && ft.IsSerializable && ft.Assembly == typeof(GameManager).Assembly)
            {
                if (v == null) { v = Activator.CreateInstance(ft, true); f.SetValue(target, v); }
                FillObject(v, owner, depth + 1);
            }
        }
    }

    static UnityEngine.Object Blank(Type type, string name, GameObject owner)
    {
        if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
        {
            GameObject go = IsPopUpName(name) ? PopUp(name, owner.transform) : Go(name, owner.transform);
            // Effects referenced as objects are played through their ParticleSystem.
            if (name.ToLowerInvariant().Contains("particles")) go.AddComponent<ParticleSystem>();
            if (type == typeof(GameObject)) return go;
            if (type == typeof(RectTransform)) return go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
            return go.transform;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            // A game component the scene already has is the one meant.
            if (type.Assembly == typeof(GameManager).Assembly && !(type.Namespace ?? "").StartsWith("UnityEngine"))
            {
                Component existing = AllComponents().FirstOrDefault(c => type.IsInstanceOfType(c));
                if (existing != null) return existing;
            }
            GameObject go = IsPopUpName(name) ? PopUp(name, owner.transform) : Go(name, owner.transform);
            Component comp = go.GetComponent(type) ?? go.AddComponent(type);
            return comp;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            so.name = name;
            return so;
        }
        UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(type, true);
        o.name = name;
        return o;
    }

    #endregion
}
