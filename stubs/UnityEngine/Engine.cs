// Stand-in for the Unity player loop: the runner that the host and the tests share (scenes, frames, input, dump).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float at, repeat;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Action> answers = new List<Action>();
        private static readonly List<string> sceneNames = new List<string>();
        private static string pendingScene;
        private static AsyncOperation pendingOperation;
        private static int building;

        public static string ResourcesPath { get; private set; } = "Resources";
        public static string ScenesPath { get; private set; } = "Scenes";
        public static string DataPath { get; private set; } = "data";
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static string CurrentScene { get; private set; } = "";
        public static int CurrentSceneIndex { get; private set; }

        /// <summary>Every line printed (log, scene loads, OpenURL, GA events); tests read it.</summary>
        public static readonly List<string> Output = new List<string>();

        /// <summary>Where printed lines go; the console unless a caller sets it.</summary>
        public static Action<string> Writer = Console.WriteLine;

        /// <summary>
        /// Outside addresses that the game's code names, each pointed at a base URL on this machine (the host and the
        /// tests point them at the server stand-in). Any other outside address is not reached: this machine has no network.
        /// </summary>
        public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();

        internal static string OnThisMachine(string url)
        {
            var uri = new Uri(url);
            string mapped;
            if (Hosts.TryGetValue(uri.Host, out mapped)) return mapped.TrimEnd('/') + uri.PathAndQuery;
            if (!uri.IsLoopback) throw new System.Net.Http.HttpRequestException("Cannot reach " + uri.Host + ": only this machine is reachable");
            return url;
        }

        public static void Configure(string resourcesPath, string scenesPath, string dataPath, bool debugBuild = false)
        {
            ResourcesPath = resourcesPath;
            ScenesPath = scenesPath;
            DataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            Debug.isDebugBuild = debugBuild;
            Reset();
        }

        /// <summary>Clears every object and the engine's state, then reads PlayerPrefs back from the data folder.</summary>
        public static void Reset()
        {
            // The old game ends as a player that quits: each object still there gets its OnDestroy.
            foreach (GameObject go in Roots) DestroyNow(go);
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            destroys.Clear();
            invokes.Clear();
            coroutines.Clear();
            answers.Clear();
            sceneNames.Clear();
            pendingScene = null;
            pendingOperation = null;
            building = 0;
            FrameCount = 0;
            QuitRequested = false;
            CurrentScene = "";
            CurrentSceneIndex = 0;
            Output.Clear();
            Time.Reset();
            Input.Reset();
            Screen.SetResolution(1280, 720, true);
            GUI.Reset();
            Resources.ClearCache();
            PlayerPrefs.Load();
            Random.Reset(Random.DefaultSeed);
            TouchScreenKeyboard.current = null;
        }

        internal static void Write(string line)
        {
            Output.Add(line);
            Writer?.Invoke(line);
        }

        /// <summary>Runs an answer of a stand-in service (billing) at the start of the next frame, as such answers come back later.</summary>
        internal static void AnswerNextFrame(Action answer) { answers.Add(answer); }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Register(Component c) { components.Add(c); }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        /// <summary>The root objects of the scene, in creation order.</summary>
        public static GameObject[] Roots { get { return SceneObjects().Where(g => g.transform.parent == null).ToArray(); } }

        internal static void BeginBuild() { building++; }

        internal static void EndBuild() { building--; }

        /// <summary>Awake for each component below go that has become active in the hierarchy.</summary>
        internal static void Awaken(GameObject go)
        {
            // Awake is the only message sent on activation; Unity also sends OnEnable after Awake
            // and whenever an object turns active again, which this loop never does.
            if (building > 0 || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken || c.destroyed) continue;
                c.awoken = true;
                if (c is MonoBehaviour) Messages.Send(c, "Awake", null);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Awaken(child.gameObject);
        }

        private static bool Runs(Component c)
        {
            if (c.destroyed || !c.awoken || !c.gameObject.activeInHierarchy) return false;
            return !(c is Behaviour b) || b.enabled;
        }

        // ---- scenes

        public static void LoadScene(string name)
        {
            // Scenes are read from a JSON file named after the scene under ScenesPath, not from
            // Unity's built scenes; a missing file logs an error and keeps the current scene.
            string file = Path.Combine(ScenesPath, name + ".json");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it has no setup (" + file + ")");
                return;
            }
            foreach (GameObject root in Roots)
                if (!root.keepOnLoad) DestroyNow(root);
            destroys.RemoveAll(d => Object.IsNull(d.Key));
            if (!sceneNames.Contains(name)) sceneNames.Add(name);
            CurrentScene = name;
            // Indexes follow the order in which scenes were first loaded since the last Reset,
            // unlike Unity's build-settings order: loading Menu then Game gives Menu 0 and Game 1,
            // even if Game comes first in the build.
            CurrentSceneIndex = sceneNames.IndexOf(name);
            Write("Loaded scene " + name);
            Serializer.BuildScene(file);
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
            pendingOperation = null;
        }

        internal static void RequestScene(int index)
        {
            // Only a scene already loaded since Reset can be named by index here, whereas Unity
            // loads any scene in the build list.
            if (index < 0 || index >= sceneNames.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: it has not been loaded before");
                return;
            }
            RequestScene(sceneNames[index]);
        }

        internal static AsyncOperation RequestSceneAsync(string name)
        {
            var op = new AsyncOperation { progressValue = 0.9f, done = false };
            pendingScene = name;
            pendingOperation = op;
            return op;
        }

        // ---- frames

        public static void Frame(int count = 1)
        {
            // Stops running frames once Quit has been asked for, since nothing here ends the
            // process as Unity's player would.
            for (int i = 0; i < count && !QuitRequested; i++) OneFrame();
        }

        /// <summary>
        /// Assumes 60 frames per second, rounding up: 0.5 s runs 30 frames and 0.51 s runs 31.
        /// </summary>
        public static void RunSeconds(float seconds) { Frame(Mathf.CeilToInt(seconds * 60f)); }

        /// <summary>
        /// Sends only Start, Update and OnGUI each frame, and OnGUI just once; Unity also calls
        /// FixedUpdate and LateUpdate and sends OnGUI once for each GUI event, so those calls never
        /// happen here.
        /// </summary>
        private static void OneFrame()
        {
            FrameCount++;
            Time.Advance();
            Input.BeginFrame();
            Action[] due = answers.ToArray();
            answers.Clear();
            foreach (Action answer in due) answer();
            // Objects that a Start creates start in the same frame, before any Update, as in Unity.
            for (bool more = true; more; )
            {
                more = false;
                foreach (Component c in components.ToArray())
                {
                    if (c.started || !Runs(c) || !(c is MonoBehaviour)) continue;
                    c.started = more = true;
                    Messages.Send(c, "Start", null);
                }
            }
            foreach (Component c in components.ToArray())
                if (c.started && Runs(c)) CallIfPresent(c, "Update");
            RunInvokes();
            RunCoroutines();
            GUI.BeginFrame();
            foreach (Component c in components.ToArray())
                if (c.started && Runs(c)) CallIfPresent(c, "OnGUI");
            GUI.EndFrame();
            foreach (var d in destroys.ToArray())
            {
                if (d.Value > Time.time + 1e-5f) continue;
                destroys.Remove(d);
                if (!Object.IsNull(d.Key)) DestroyNow(d.Key);
            }
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            Input.EndFrame();
            if (pendingScene != null && (pendingOperation == null || pendingOperation.allowSceneActivation))
            {
                string scene = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = null;
                pendingOperation = null;
                LoadScene(scene);
                if (op != null) op.done = true;
            }
        }

        private static void CallIfPresent(Component c, string method)
        {
            if (Messages.Find(c.GetType(), method) != null) Messages.Send(c, method, null);
        }

        // ---- destroy

        internal static void ScheduleDestroy(Object obj, float at) { destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else if (obj != null)
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken && c is MonoBehaviour) CallIfPresent(c, "OnDestroy");
            c.destroyed = true;
        }

        // ---- invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == (object)target && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (Object.IsNull(inv.target)) { invokes.Remove(inv); continue; }
                if (inv.at > Time.time + 1e-5f) continue;
                if (inv.repeat > 0) inv.at += inv.repeat;
                else invokes.Remove(inv);
                if (!Messages.Send(inv.target, inv.method, null))
                    Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        private static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            co.lastFrame = FrameCount;
            if (!more)
            {
                co.done = true;
                return;
            }
            object current = co.routine.Current;
            co.waitingOn = current;
            if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
            else if (current is IEnumerator nested) co.waitingOn = StartCoroutine(co.owner, nested, null);
        }

        private static bool Ready(Coroutine co)
        {
            if (FrameCount <= co.lastFrame) return false;
            switch (co.waitingOn)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= co.resumeAt;
                case Coroutine nested: return nested.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) { coroutines.Remove(co); continue; }
                if (Object.IsNull(co.owner) || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (!Ready(co)) continue;
                Step(co);
                if (co.done) coroutines.Remove(co);
            }
        }

        // ---- input, as the host delivers it

        public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }

        public static void SetButton(bool down) { Input.held = down; }

        /// <summary>Holds the fingers at these screen pixels (moving those already held); finger 0 drives the mouse.</summary>
        public static void Touch(params Vector2[] at)
        {
            Input.fingers = at;
            SetMouse(at[0].x, at[0].y);
            SetButton(true);
        }

        /// <summary>Lifts every held finger.</summary>
        public static void Release()
        {
            Input.fingers = new Vector2[0];
            SetButton(false);
        }

        public static void Tap(float x, float y)
        {
            SetMouse(x, y);
            SetButton(true);
            Frame(2);
            SetButton(false);
            Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2, int steps = 10)
        {
            SetMouse(x1, y1);
            SetButton(true);
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                SetMouse(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                Frame();
            }
            SetButton(false);
            Frame();
        }

        /// <summary>Taps the named active object at the screen point where a camera that sees it shows it.</summary>
        public static bool TapObject(string name)
        {
            GameObject go = SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            if (go == null) return false;
            Vector3 world = go.transform.position;
            Collider2D col = go.GetComponent<Collider2D>();
            if (col != null) world = col.bounds.center;
            foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
            {
                Vector3 p = cam.WorldToScreenPoint(world);
                if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) continue;
                Tap(p.x, p.y);
                return true;
            }
            return false;
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysHeld.Add(key);
            Frame();
            Input.keysHeld.Remove(key);
            Frame();
        }

        public static void Scroll(float amount)
        {
            Input.scroll = amount;
            Frame();
        }

        /// <summary>Clicks the OnGUI button with this label in the next frame.</summary>
        public static void Click(string label)
        {
            GUI.pendingClick = label;
            Frame();
        }

        /// <summary>Finishes the open on-screen keyboard with this text.</summary>
        public static void Type(string text)
        {
            TouchScreenKeyboard k = TouchScreenKeyboard.current;
            if (k == null) { Write("No keyboard is open"); return; }
            k.text = text;
            k.done = true;
            Frame();
        }

        // ---- dump

        public static string Dump(string name = null)
        {
            var sb = new StringBuilder();
            IEnumerable<GameObject> tops = name == null ? Roots : SceneObjects().Where(g => g.name == name);
            foreach (GameObject go in tops) DumpObject(go, 0, sb);
            if (GUI.shown.Count > 0) sb.AppendLine("GUI: " + string.Join(" | ", GUI.shown));
            return sb.ToString();
        }

        private static void DumpObject(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(new string(' ', depth * 2)).Append(go.activeSelf ? "+ " : "- ").Append(go.name);
            var parts = new List<string>();
            foreach (Component c in go.components.Skip(1))
            {
                if (c.destroyed) continue;
                string info = c.DumpInfo();
                string part = c.GetType().Name + (c is Behaviour b && !b.enabled || c is Renderer r && !r.enabled ? " (off)" : "");
                parts.Add(info == null ? part : part + " " + info);
            }
            if (parts.Count > 0) sb.Append(" [").Append(string.Join(", ", parts)).Append("]");
            sb.AppendLine();
            foreach (Transform child in go.transform.children) DumpObject(child.gameObject, depth + 1, sb);
        }
    }
}
