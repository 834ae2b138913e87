/*
 * Drives the game from typed commands. Start resets the engine, builds the scene between
 * BeginScene and EndScene, runs five frames and sends focus. After that, Execute splits each line
 * on whitespace and dispatches it. Tap, swipe and toggle set simulated touches, call the pointer
 * and drag handlers of the chosen receivers directly, and run a frame after each touch phase.
 * Pause, resume, focus and quit send the application callbacks. Call and get reach scene objects
 * by reflection through FindSceneObject and FindType, and every result is printed through
 * Engine.Log. Start must run before any command, because commands look up the objects it built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, starts it and runs typed commands (what the player's taps, swipes
/// and the OS would do).
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Printed for an unknown command, a key other than escape, and any missing or malformed
    /// argument caught in Execute.
    /// </summary>
    const string Usage = "commands: call Type.Method [arg] | swipe x1 y1 x2 y2 [object] | toggle name | tap x y | wait s | key escape | pause | resume | focus off|on | show | get Type.member... | ntp | quit";

    public static void Start()
    {
        // Reset comes before BeginScene, so the build starts from the engine's reset state.
        Engine.Reset();
        Engine.BeginScene();
        SceneBuilder.Build();
        // Clip hashes are computed in-process (string hashes differ per process); the cache
        // hands SoundManager this same instance later.
        SoundList sounds = Resources.Load("SoundData/SoundListData") as SoundList;
        // The as-cast gives null when the resource is absent or is not a SoundList, and then Save
        // is skipped.
        if (sounds != null) sounds.Save();
        Engine.EndScene();
        // The scene runs five frames before it gets focus.
        for (int i = 0; i < 5; i++) Engine.Frame();
        // A device gives the app focus when it opens.
        Execute("focus on");
    }

    public static void Execute(string line)
    {
        // A null separator splits on any whitespace, and RemoveEmptyEntries drops runs of spaces,
        // so "tap  10   20" gives three parts; a blank line gives none and returns.
        string[] p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return;
        try
        {
            switch (p[0].ToLowerInvariant())
            {
                // The words after the target are rejoined with single spaces, so a string argument
                // may hold spaces. With no words the argument is null, which makes Call prefer a
                // parameterless overload.
                case "call": Call(p[1], p.Length > 2 ? string.Join(" ", p.Skip(2)) : null); break;
                // The optional fifth word names the object that receives the swipe; without it,
                // Receivers picks the object the EventSystem would hit.
                case "swipe": Swipe(F(p[1]), F(p[2]), F(p[3]), F(p[4]), p.Length > 5 ? p[5] : null); break;
                case "tap": Tap(F(p[1]), F(p[2])); break;
                case "toggle": Toggle(p[1]); break;
                case "wait": Engine.Run(F(p[1])); break;
                case "key":
                    // Only escape is handled; any other key name prints the usage and presses
                    // nothing.
                    if (p[1].ToLowerInvariant() != "escape") { Print(Usage); break; }
                    Input.PressKey(KeyCode.Escape); Engine.Frame(); break;
                case "pause": Engine.Send("OnApplicationPause", true); Engine.Frame(); break;
                case "resume": Engine.Send("OnApplicationPause", false); Engine.Frame(); break;
                // Any word but "off", in any case, means focus gained; for example, "focus yes"
                // sends true.
                case "focus": Engine.Send("OnApplicationFocus", p[1].ToLowerInvariant() != "off"); Engine.Frame(); break;
                case "show": Show(); break;
                case "get": Get(p[1]); break;
                // Focus loss is sent before OnApplicationQuit, and no frame runs afterwards; the
                // command loop keeps reading.
                case "quit": Engine.Send("OnApplicationFocus", false); Engine.Send("OnApplicationQuit"); break;
                case "ntp": NetworkTime(); break;
                default: Print(Usage); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException || e is ArgumentException)
        {
            // The filter catches input errors only. These are a missing word (IndexOutOfRange), an
            // unparsable number or unknown member (Format), a failed cast (InvalidCast), and
            // argument errors such as Substring on a target without a dot or Enum.Parse on an
            // unknown name. Any other exception propagates.
            Print(Usage);
        }
    }

    /// <summary>RemoteDate (no script calls it) asks the local NTP replacement for the time.</summary>
    static void NetworkTime()
    {
        LocalNtpServer server = new LocalNtpServer();
        // Start returns the port of the local server, and RemoteDate is pointed at it before
        // discovery begins.
        RemoteDate.NtpPort = server.Start();
        int id = RemoteDate.DiscoverNetworkTime();
        DateTime time = default(DateTime);
        bool got = false;
        // The result is assigned inside the condition, so got still holds the last answer after
        // the loop. Polling runs at most 60 times with 100 ms sleeps, about six seconds, before
        // "no network time" is printed.
        for (int i = 0; i < 60 && !(got = new RemoteDate().GetNetworkTime(id, out time)); i++) System.Threading.Thread.Sleep(100);
        Print(got ? "network time " + time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : "no network time");
        server.Stop();
    }

    /// <summary>
    /// Invariant culture makes "1.5" parse the same on every locale; bad text throws a
    /// FormatException, and Execute turns it into the usage line.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Print(string s) { Engine.Log(s); }

    /// <summary>The scene's object of that type, active or not (as a button's target is).</summary>
    public static object FindSceneObject(string typeName)
    {
        Type t = FindType(typeName);
        if (t == null) return null;
        // FindObjectOfType sees only active objects, so the AllComponents scan below is what finds
        // an inactive panel's component; the first match wins.
        UnityEngine.Object found = UnityEngine.Object.FindObjectOfType(t);
        if (found != null) return found;
        foreach (Component c in SceneBuilder.AllComponents())
            if (t.IsInstanceOfType(c)) return c;
        return null;
    }

    static Type FindType(string name)
    {
        // The engine assembly is searched before the host's, and a short or full name may match;
        // with two types of one short name, the first found wins.
        foreach (Assembly a in new[] { typeof(Engine).Assembly, typeof(GameHost).Assembly })
            foreach (Type t in a.GetTypes())
                if (t.Name == name || t.FullName == name) return t;
        return null;
    }

    static void Call(string target, string arg)
    {
        // Splitting at the last dot keeps namespaced types whole. For "UI.GoldenRushControl.Show",
        // the type is "UI.GoldenRushControl", matched by FullName in FindType, and the method is
        // "Show".
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        object obj = FindSceneObject(typeName);
        if (obj == null) { Print("no object of type " + typeName); return; }
        // Inherited overloads count too, and only those with no more than one parameter. The sort
        // puts the overload whose arity matches the argument first. A null arg prefers zero
        // parameters, and a given arg prefers one, with the other kind kept as a fallback. OrderBy
        // is stable, so ties keep GetMethods order.
        MethodInfo m = obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.Name == method && x.GetParameters().Length <= 1)
            .OrderBy(x => (arg == null) == (x.GetParameters().Length == 0) ? 0 : 1).FirstOrDefault();
        if (m == null) { Print("no method " + target); return; }
        ParameterInfo[] ps = m.GetParameters();
        object[] args = new object[ps.Length];
        if (ps.Length == 1)
        {
            // A one-parameter method called without an argument gets its declared default, else
            // null.
            if (arg == null) args[0] = ps[0].HasDefaultValue ? ps[0].DefaultValue : null;
            else args[0] = Parse(arg, ps[0].ParameterType);
        }
        // Exceptions thrown inside the method arrive wrapped in TargetInvocationException and are
        // logged under Type.method; argument mismatches from Invoke are ArgumentExceptions and
        // reach Execute's usage line instead.
        try { m.Invoke(obj, args); }
        catch (TargetInvocationException e)
        {
            Engine.LogException(obj.GetType().Name + "." + method, e);
        }
    }

    static object Parse(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
        if (t == typeof(float)) return F(s);
        if (t == typeof(bool)) return bool.Parse(s);
        // Enum names match in any case. Types without a branch go through Convert.ChangeType,
        // which throws InvalidCastException for non-convertible targets, and that ends as the
        // usage line.
        if (t.IsEnum) return Enum.Parse(t, s, true);
        return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    #region Touches

    /// <summary>
    /// Every simulated touch is finger 0, so only one touch is set at a time.
    /// </summary>
    static Touch MakeTouch(TouchPhase phase, Vector2 pos, Vector2 delta)
    {
        Touch t = new Touch();
        t.fingerId = 0;
        t.phase = phase;
        t.position = pos;
        t.deltaPosition = delta;
        return t;
    }

    static PointerEventData Pointer(Vector2 pos, Vector2 press, Vector2 delta)
    {
        // pressPosition stays at the gesture's start while position follows the finger, as a real
        // drag's event data does.
        PointerEventData e = new PointerEventData(EventSystem.current);
        e.position = pos;
        e.pressPosition = press;
        e.delta = delta;
        return e;
    }

    /// <summary>
    /// Components of the named active object, else of the object the EventSystem would hit: an
    /// open drag area (EventTrigger) lies over the active click detector.
    /// </summary>
    static List<MonoBehaviour> Receivers(string objectName = null)
    {
        List<MonoBehaviour> list = new List<MonoBehaviour>();
        // GameObject.Find sees only active objects. Without a name, an active EventTrigger wins
        // over the ClickDetector. If neither is found, the list is empty, but touches and frames
        // still run.
        Component cd = objectName != null ? GameObject.Find(objectName)?.transform : UnityEngine.Object.FindObjectOfType<EventTrigger>();
        if (cd == null && objectName == null) cd = UnityEngine.Object.FindObjectOfType<ClickDetector>();
        if (cd == null) return list;
        // Only enabled MonoBehaviours on that one object get the events; components on children or
        // parents get none.
        foreach (MonoBehaviour mb in cd.gameObject.GetComponents<MonoBehaviour>())
            if (mb.enabled) list.Add(mb);
        return list;
    }

    static void Swipe(float x1, float y1, float x2, float y2, string objectName)
    {
        Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2);
        List<MonoBehaviour> rec = Receivers(objectName);
        Input.SetTouches(MakeTouch(TouchPhase.Began, a, Vector2.zero));
        foreach (var r in rec) if (r is IPointerDownHandler) ((IPointerDownHandler)r).OnPointerDown(Pointer(a, a, Vector2.zero));
        Engine.Frame();
        const int steps = 4;
        Vector2 prev = a;
        for (int i = 1; i <= steps; i++)
        {
            // The path is cut into equal steps. Example: swipe 0 0 100 0 moves through x = 25, 50,
            // 75, 100, with each delta being 25 from the previous point.
            Vector2 pos = new Vector2(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
            Vector2 delta = new Vector2(pos.x - prev.x, pos.y - prev.y);
            Input.SetTouches(MakeTouch(TouchPhase.Moved, pos, delta));
            foreach (var r in rec)
            {
                // Begin-drag is sent only on the first move, before that move's OnDrag.
                if (i == 1 && r is IBeginDragHandler) ((IBeginDragHandler)r).OnBeginDrag(Pointer(pos, a, delta));
                if (r is IDragHandler) ((IDragHandler)r).OnDrag(Pointer(pos, a, delta));
            }
            Engine.Frame();
            prev = pos;
        }
        Input.SetTouches(MakeTouch(TouchPhase.Ended, b, Vector2.zero));
        foreach (var r in rec)
        {
            // For each receiver, pointer-up comes before end-drag, both at the end point with the
            // press kept at the start.
            if (r is IPointerUpHandler) ((IPointerUpHandler)r).OnPointerUp(Pointer(b, a, Vector2.zero));
            if (r is IEndDragHandler) ((IEndDragHandler)r).OnEndDrag(Pointer(b, a, Vector2.zero));
        }
        Engine.Frame();
    }

    /// <summary>A tap on the active toggle of that name (it turns on; its listeners run).</summary>
    static void Toggle(string name)
    {
        // Only active toggles are searched, and the object name must match exactly; for example,
        // "toggle Russian" picks that language's toggle.
        Toggle t = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(x => x.gameObject.name == name);
        if (t == null) { Print("no toggle " + name); return; }
        t.isOn = true;
        Engine.Frame();
    }

    static void Tap(float x, float y)
    {
        Vector2 a = new Vector2(x, y);
        // The coordinates set the touch position only; the receivers are chosen as for a swipe
        // without a name, wherever the tap lands.
        List<MonoBehaviour> rec = Receivers();
        Input.SetTouches(MakeTouch(TouchPhase.Began, a, Vector2.zero));
        foreach (var r in rec) if (r is IPointerDownHandler) ((IPointerDownHandler)r).OnPointerDown(Pointer(a, a, Vector2.zero));
        Engine.Frame();
        Input.SetTouches(MakeTouch(TouchPhase.Ended, a, Vector2.zero));
        foreach (var r in rec) if (r is IPointerUpHandler) ((IPointerUpHandler)r).OnPointerUp(Pointer(a, a, Vector2.zero));
        Engine.Frame();
    }

    #endregion

    static void Show()
    {
        GuiManager gui = (GuiManager)FindSceneObject("GuiManager");
        GameManager gm = (GameManager)FindSceneObject("GameManager");
        if (gui != null) Print("gui: " + gui.GetCurrentGuiState() + (gui.IsAnyModalWindowOpened() ? " (modal open)" : ""));
        // Reads GuiManager's private tutorAnim, the animator SceneBuilder.BuildGui stores there.
        Animator tutor = gui == null ? null : (Animator)typeof(GuiManager).GetField("tutorAnim", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui);
        // The tutor line is printed only while its object is active and its state is not
        // "default".
        if (tutor != null && tutor.gameObject.activeInHierarchy && tutor.currentStateName != null && tutor.currentStateName != "default")
            Print("tutor: " + tutor.currentStateName);
        // Game state is printed only after playerData has been set.
        if (gm != null && gm.playerData != null)
            Print("game: " + gm.gameState + ", mode " + gm.GetGeneratorMode() + ", coins " + gm.Coins);
        foreach (Component c in SceneBuilder.AllComponents())
        {
            if (!c.gameObject.activeInHierarchy) continue;
            string text = null;
            if (c is Text && ((Text)c).enabled) text = ((Text)c).text;
            else if (c is TextMesh) text = ((TextMesh)c).text;
            // Each active Text that is enabled, and each TextMesh, is printed with its parent's
            // name; line breaks become spaces so each text fits on one line.
            if (!string.IsNullOrEmpty(text)) Print("  " + (c.transform.parent != null ? c.transform.parent.name + "/" : "") + c.gameObject.name + ": " + text.Replace("\n", " "));
        }
    }

    static void Get(string path)
    {
        string[] parts = path.Split('.');
        object cur = FindSceneObject(parts[0]);
        if (cur == null) { Print("no object of type " + parts[0]); return; }
        // Each segment after the type is a member or list index. "GameManager.Coins" reads Coins
        // from the scene's GameManager. A null partway stops the walk and prints "null".
        for (int i = 1; i < parts.Length && cur != null; i++)
            cur = Member(cur, parts[i]);
        Print(path + " = " + Format(cur));
    }

    static object Member(object obj, string name)
    {
        // Walks from the runtime type up through each base type. DeclaredOnly makes every level
        // check its own private members. At each level a field is tried before a property, and
        // indexed properties are skipped.
        for (Type t = obj.GetType(); t != null; t = t.BaseType)
        {
            const BindingFlags f = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            FieldInfo fi = t.GetField(name, f);
            if (fi != null) return fi.GetValue(obj);
            PropertyInfo pi = t.GetProperty(name, f);
            if (pi != null && pi.GetIndexParameters().Length == 0) return pi.GetValue(obj);
        }
        int index;
        // A numeric segment indexes a list; for example, "GuiManager.attemptsImages.3" gives the
        // fourth attempt image. A name that matches nothing throws FormatException, which Execute
        // prints as usage.
        if (obj is IList && int.TryParse(name, out index)) return ((IList)obj)[index];
        throw new FormatException();
    }

    static string Format(object v)
    {
        if (v == null) return "null";
        // Strings are checked before IEnumerable, because a string would otherwise print as a list
        // of characters.
        if (v is string) return (string)v;
        if (v is IEnumerable)
        {
            List<string> items = new List<string>();
            // Nested collections are formatted recursively, so a list of lists prints as nested
            // brackets.
            foreach (object o in (IEnumerable)v) items.Add(Format(o));
            return "[" + string.Join(", ", items) + "]";
        }
        if (v is float) return ((float)v).ToString(CultureInfo.InvariantCulture);
        return v.ToString();
    }
}
