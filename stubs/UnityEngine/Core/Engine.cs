// Stand-in for the Unity player loop (host API, not in Unity): object registry, messages, coroutines, frames, scene loads, text output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A component whose visible text the engine prints when it changes (UI.Text, TMP_Text).</summary>
    public interface IShownText { string ShownText { get; } }

    public static class Engine
    {
        public const float FrameStep = 1f / 60f;
        internal const double Eps = 1e-6;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<Component, string> printed = new Dictionary<Component, string>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int? pendingScene;
        static bool inFrame;
        [ThreadStatic] internal static GameObject constructing;

        // Time state (double to keep the fixed steps exact).
        internal static double time, realtime;
        internal static float deltaTime = FrameStep, timeScale = 1f;
        internal static int frameCount;

        // Input state.
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysLast = new HashSet<KeyCode>();
        internal static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly List<bool>[] mousePending = { new List<bool>(), new List<bool>(), new List<bool>() };
        internal static Vector3 mousePosition;

        /// <summary>Raised once per frame after Update and coroutines, before LateUpdate.</summary>
        public static event Action OnFrame;
        /// <summary>The one output channel for what the stand-ins show (texts, sounds).</summary>
        public static Action<string> Output = s => Console.Out.WriteLine(s);
        public static void Print(string line) { Output?.Invoke(line); }

        public static string ResourcesPath = "data/Resources";
        /// <summary>Persistent data folder; null means env GAME_DATA_PATH, else "./save".</summary>
        public static string DataPath;
        public static bool QuitRequested;

        public static IEnumerable<GameObject> AllGameObjects => objects.Where(o => !o.destroyed).ToArray();

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        // ---------------- host input ----------------
        public static void PressKey(KeyCode key) { keysPending.Add(key); }
        public static void SetMouse(Vector3 position) { mousePosition = position; }
        public static void MouseButton(int button, bool down) { mousePending[button].Add(down); }

        // ---------------- frames ----------------
        public static void Run(float seconds)
        {
            double t0 = time, r0 = realtime;
            while (!QuitRequested && (timeScale > 0 ? time < t0 + seconds - Eps : realtime < r0 + seconds - Eps)) Frame();
        }

        public static void Frame()
        {
            if (inFrame) return;
            inFrame = true;
            try
            {
                deltaTime = FrameStep * timeScale;
                InputEdges();

                for (int pass = 0; pass < 10; pass++)
                {
                    var todo = components.Where(c => c is MonoBehaviour && c.live && !c.started).ToList();
                    if (todo.Count == 0) break;
                    foreach (var c in todo)
                        if (c.live && !c.started && !c.destroyed)
                        {
                            c.started = true;
                            if (Send(c, "Start") is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
                        }
                }
                SendAll("Update");

                foreach (var c in coroutines.ToArray())
                    if (!c.done && c.waitOn == null && frameCount >= c.readyFrame
                        && time >= c.resumeTime - Eps) Step(c);

                if (OnFrame != null)
                    foreach (Action a in OnFrame.GetInvocationList())
                        try { a(); } catch (Exception ex) { Debug.LogException(ex); }

                SendAll("LateUpdate");

                FlushDestroy();
                if (pendingScene is int scene) { pendingScene = null; LoadScene(scene); }
                PrintTexts();
            }
            finally
            {
                time += deltaTime;
                realtime += FrameStep;
                frameCount++;
                inFrame = false;
            }
        }

        static void InputEdges()
        {
            keysUp.Clear(); keysUp.UnionWith(keysLast);
            keysDown.Clear(); keysDown.UnionWith(keysPending);
            keysHeld.Clear(); keysHeld.UnionWith(keysPending);
            keysLast = keysPending; keysPending = new HashSet<KeyCode>();
            for (int b = 0; b < 3; b++)
            {
                bool was = mouseHeld[b], now = was;
                if (mousePending[b].Count > 0) { now = mousePending[b][0]; mousePending[b].RemoveAt(0); }
                mouseDown[b] = now && !was; mouseUp[b] = !now && was; mouseHeld[b] = now;
            }
        }

        static void SendAll(string message)
        {
            foreach (var c in components.ToArray())
                if (c.live && c.started && !c.destroyed && c is MonoBehaviour) Send(c, message);
        }

        static void PrintTexts()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is IShownText t) || c.destroyed || !c.gameObject.activeInHierarchy || (c is Behaviour b && !b.enabled)) continue;
                string cur = t.ShownText ?? "";
                printed.TryGetValue(c, out var last);
                if (cur == (last ?? "")) continue;
                printed[c] = cur;
                Print(c.gameObject.name + ": " + cur);
            }
        }

        // ---------------- messages ----------------
        static MethodInfo FindMethod(Type type, string name, Type[] sig)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, sig, null);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message (private ones included) on a MonoBehaviour; exceptions are logged.</summary>
        internal static object Send(Object c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour || c is ScriptableObject)) return null;
            var m = FindMethod(c.GetType(), message, arg == null ? Type.EmptyTypes : new[] { arg.GetType() });
            return m == null ? null : Call(c, m, arg == null ? null : new[] { arg });
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (var c in components.ToArray()) if (c.live) Send(c, "OnApplicationPause", paused);
        }

        /// <summary>The player's quit: OnApplicationQuit to all, then every object is disabled and destroyed, as Unity does.</summary>
        public static void ApplicationQuit()
        {
            foreach (var c in components.ToArray()) if (c.live) Send(c, "OnApplicationQuit");
            inFrame = true;
            try { foreach (var go in objects.ToArray()) if (go.transform.parentRef == null) DestroyNow(go); }
            finally { inFrame = false; }
        }

        // ---------------- activation ----------------
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) Refresh(c);
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.gameObject == null) return;
            if (c.gameObject.activeInHierarchy && !c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c.destroyed) return;
            bool active = c.gameObject.activeInHierarchy;
            bool want = active && (!(c is Behaviour b) || b.enabledSelf);
            if (want && !c.live) { c.live = true; Send(c, "OnEnable"); }
            else if (!want && c.live) { c.live = false; Send(c, "OnDisable"); }
            if (!active && c is MonoBehaviour mb) StopCoroutines(mb);
        }

        // ---------------- destroy and scenes ----------------
        internal static void Destroy(Object o)
        {
            if ((object)o == null || o.destroyed || pendingDestroy.Contains(o)) return;
            pendingDestroy.Add(o);
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all) foreach (var c in g.components.ToArray()) if (c.live) { c.live = false; Send(c, "OnDisable"); }
                foreach (var g in all) foreach (var c in g.components.ToArray()) if (c.awoken && !c.destroyed) { c.awoken = false; Send(c, "OnDestroy"); }
                foreach (var g in all)
                {
                    foreach (var c in g.components) Unregister(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                var parent = go.transform.parentRef;
                if (parent != null) parent.children.Remove(go.transform);
                go.transform.parentRef = null;
            }
            else if (o is Transform) return;
            else if (o is Component c)
            {
                if (c.live) { c.live = false; Send(c, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.gameObject?.components.Remove(c);
                Unregister(c);
            }
            else o.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var t in go.transform.children.ToArray()) Collect(t.gameObject, all);
        }

        static void Unregister(Component c)
        {
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            c.destroyed = true;
            c.live = false;
            components.Remove(c);
            printed.Remove(c);
        }

        internal static void RequestScene(int index)
        {
            // Outside a frame (a host command) the objects destroyed so far go first, as at a frame's end.
            if (inFrame) pendingScene = index;
            else { FlushDestroy(); LoadScene(index); }
        }

        static void LoadScene(int index)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentRef == null && !go.keep) DestroyNow(go);
            if (scenes.TryGetValue(index, out var build)) build();
            else Debug.LogError("Scene " + index + " is not registered");
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c, true); return; }
            object y = c.routine.Current;
            c.readyFrame = inFrame ? frameCount + 1 : frameCount;
            c.resumeTime = double.MinValue;
            c.waitOn = null;
            c.child = null;
            switch (y)
            {
                case WaitForSeconds w: c.resumeTime = time + w.seconds; break;
                case Coroutine other: if (!other.done) { c.waitOn = other; other.waiters.Add(c); } break;
                case IEnumerator e:
                    var child = StartRoutine(c.owner, e, null);
                    if (!child.done) { c.waitOn = child; c.child = child; child.waiters.Add(c); }
                    break;
            }
        }

        static void Finish(Coroutine c, bool completed)
        {
            c.done = true;
            coroutines.Remove(c);
            if (c.child != null) Finish(c.child, false);
            foreach (var w in c.waiters.ToArray())
            {
                if (w.done || w.waitOn != c) continue;
                w.waitOn = null;
                if (completed) Step(w);
                else w.readyFrame = inFrame ? frameCount + 1 : frameCount;
            }
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null && !c.done) Finish(c, false); }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match = null)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, owner) && (match == null || match(c))) StopCoroutine(c);
        }

        // ---------------- reset (tests) ----------------
        /// <summary>Destroys every object at once and resets scenes, time, input, screen, random seed, logs and PlayerPrefs (OnFrame subscribers stay).</summary>
        public static void Reset()
        {
            inFrame = true;
            try { foreach (var go in objects.ToArray()) if (go.transform.parentRef == null) DestroyNow(go); }
            finally { inFrame = false; }
            objects.Clear(); components.Clear(); coroutines.Clear(); pendingDestroy.Clear(); scenes.Clear(); printed.Clear();
            pendingScene = null;
            time = realtime = 0; timeScale = 1f; deltaTime = FrameStep; frameCount = 0;
            keysDown.Clear(); keysHeld.Clear(); keysUp.Clear(); keysPending.Clear(); keysLast.Clear();
            for (int b = 0; b < 3; b++) { mouseHeld[b] = mouseDown[b] = mouseUp[b] = false; mousePending[b].Clear(); }
            mousePosition = Vector3.zero;
            Cursor.visible = true;
            Random.InitState(0);
            Application.ClearLogHandlers();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Screen.Restore();
            QuitRequested = false;
        }
    }
}
