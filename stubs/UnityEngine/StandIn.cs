// Not Unity's API: the driver of the engine stand-in. It advances frames (fixed steps, Start, Update, coroutines,
// invokes, LateUpdate, end of frame, destroys), resets everything between tests and holds the settings a host sets.
// Nothing in the game's code calls it; the start and the tests do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class StandIn
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Tracked = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static float s_LevelLoadTime;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float due, rate; public int frame; }

        /// <summary>The frame length Frame() uses.</summary>
        public static float DefaultDeltaTime = 1f / 60f;
        /// <summary>Whether Debug writes to the console; everything logged is kept in Logged either way.</summary>
        public static bool LogToConsole = true;
        public static readonly List<KeyValuePair<LogType, string>> Logged = new List<KeyValuePair<LogType, string>>();
        /// <summary>Where Application.persistentDataPath points; a folder under the temp folder when null.</summary>
        public static string PersistentDataPath;
        public static bool QuitRequested;
        public static RuntimePlatform Platform { get { return Application.platform; } set { Application.platform = value; } }
        public static string Identifier { get { return Application.identifier; } set { Application.identifier = value; } }

        /// <summary>Destroys every object without messages and sets time, prefs, random and logs back to their start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_Objects.ToList())
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear(); s_Tracked.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Invokes.Clear();
            Time.s_Time = Time.s_Delta = Time.s_Unscaled = Time.s_UnscaledTime = Time.s_Real = Time.s_FixedTime = 0f;
            Time.frameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; s_LevelLoadTime = 0f;
            PlayerPrefs.DeleteAll(); Random.InitState(0); Logged.Clear(); QuitRequested = false;
            Application.platform = RuntimePlatform.Android; Application.targetFrameRate = -1;
            SceneManagement.SceneManager.Reset(); Physics.Reset(); Resources.s_Assets.Clear();
            SetScreen(1280, 720); GuiDrawn.Clear(); s_Click = null; GUI.skin = null;
            QualitySettings.Reset(); RenderSettings.Reset(); SetDevice("PC", 4096, "OpenGL ES 3.0");
            Camera.onPreRender = Camera.onPostRender = null;
            Input.s_Touches.Clear(); AudioListener.volume = 1f; Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>What GUI drew in the last frame's OnGUI: the kind (Box, Label, Button), rectangle and text.</summary>
        public static readonly List<(string kind, Rect rect, string text)> GuiDrawn = new List<(string, Rect, string)>();
        static Vector2? s_Click;

        /// <summary>Clicks at a GUI position (origin top left); the GUI.Button under it returns true next frame.</summary>
        public static void Click(float x, float y) { s_Click = new Vector2(x, y); }

        /// <summary>Clicks the middle of the button with this text drawn in the last frame; false when none was drawn.</summary>
        public static bool ClickButton(string text)
        {
            foreach (var d in GuiDrawn)
                if (d.kind == "Button" && d.text == text) { Click(d.rect.center.x, d.rect.center.y); return true; }
            return false;
        }

        internal static void Drawn(string kind, Rect rect, string text) { GuiDrawn.Add((kind, rect, text)); }
        internal static bool TakeClick(Rect rect)
        {
            if (s_Click == null || !rect.Contains(s_Click.Value)) return false;
            s_Click = null;
            return true;
        }

        /// <summary>A finger touches the screen at a position (origin bottom left, in pixels).</summary>
        public static void TouchDown(int fingerId, Vector2 position) { Input.Set(fingerId, position, TouchPhase.Began); }
        public static void TouchMove(int fingerId, Vector2 position) { Input.Set(fingerId, position, TouchPhase.Moved); }
        public static void TouchUp(int fingerId) { Input.Set(fingerId, Input.s_Touches.First(t => t.fingerId == fingerId).position, TouchPhase.Ended); }
        public static void TouchCancel(int fingerId) { Input.Set(fingerId, Input.s_Touches.First(t => t.fingerId == fingerId).position, TouchPhase.Canceled); }

        /// <summary>The application is sent to the background (true) or comes back (false): OnApplicationPause is sent.</summary>
        public static void PauseApplication(bool paused) { BroadcastAwake("OnApplicationPause", paused); }

        /// <summary>Sends a message to every awoken, live script of active objects, enabled or not.</summary>
        static void BroadcastAwake(string message, params object[] args)
        {
            foreach (Component c in s_Tracked.ToList())
                if (c.m_Awoken && !c.m_Destroyed && c.gameObject.activeInHierarchy) Messages.Call(c, message, args);
        }

        public static NetworkReachability Reachability { get { return Application.internetReachability; } set { Application.internetReachability = value; } }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        /// <summary>Sets what SystemInfo reports: the device model, its memory in MB and its graphics API.</summary>
        public static void SetDevice(string model, int memoryMB, string graphicsDeviceVersion)
        {
            SystemInfo.deviceModel = model; SystemInfo.systemMemorySize = memoryMB; SystemInfo.graphicsDeviceVersion = graphicsDeviceVersion;
        }

        /// <summary>
        /// Makes an object built in code (inactive, so that none of it has woken) a prefab: an active asset outside
        /// the scene, which Instantiate copies into it.
        /// </summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (Transform t in root.transform.Walk())
            {
                s_Objects.Remove(t.gameObject);
                t.gameObject.m_Building = true;
            }
            root.m_ActiveSelf = true;
            return root;
        }

        /// <summary>Registers the builder that creates a scene's objects, as the scene file would.</summary>
        public static void RegisterScene(string name, Action builder) { SceneManagement.SceneManager.s_Builders[name] = builder; }

        /// <summary>Registers what Resources.Load returns for a path.</summary>
        public static void RegisterAsset(string path, Object asset) { Resources.s_Assets[path] = asset; }

        /// <summary>Runs one frame of DefaultDeltaTime seconds.</summary>
        public static void Frame() { Frame(DefaultDeltaTime); }

        /// <summary>Runs count frames.</summary>
        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

        /// <summary>Runs frames until the given unscaled seconds have passed.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.s_UnscaledTime + seconds - 1E-4f;
            while (Time.s_UnscaledTime < end) Frame();
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.s_Unscaled = dt; Time.s_UnscaledTime += dt; Time.s_Real += dt;
            Time.s_Delta = Mathf.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            float target = Time.s_Time + Time.s_Delta;
            while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= target + 1E-5f)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Resume(c => c.m_Wait is WaitForFixedUpdate);
                Time.s_InFixed = false;
            }
            Time.s_Time = target;
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            Resume(ReadyInUpdate);
            Broadcast("LateUpdate");
            UpdateVisibility();
            GuiDrawn.Clear();
            Broadcast("OnGUI");
            s_Click = null;
            Resume(c => c.m_Wait is WaitForEndOfFrame);
            Input.EndFrame();
            RunDestroys();
            SceneManagement.SceneManager.RunPending();
        }

        // A renderer is visible while its box shows in the main camera's view; the change is sent to its object.
        static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            foreach (Renderer r in FindAll(typeof(Renderer)).Cast<Renderer>().ToList())
            {
                bool visible = cam != null && r.enabled && InView(cam, r.bounds);
                if (visible == r.isVisible) continue;
                r.isVisible = visible;
                foreach (Component c in r.gameObject.m_Components.ToList())
                    if (c is MonoBehaviour && c.m_Awoken && !c.m_Destroyed) Messages.Call(c, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }

        static bool InView(Camera cam, Bounds b)
        {
            for (int i = 0; i < 9; i++)
            {
                Vector3 p = i == 8 ? b.center : b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                Vector3 v = cam.WorldToViewportPoint(p);
                if (v.z > cam.nearClipPlane && v.z < cam.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
            }
            return false;
        }

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (Component c in s_Tracked.ToList())
                {
                    if (c.m_Started || !c.m_LiveEnabled || c.m_Destroyed || !(c is MonoBehaviour)) continue;
                    c.m_Started = any = true;
                    Messages.Call(c, "Start");
                }
            }
        }

        /// <summary>Calls a message on every enabled, started behaviour of active objects, in creation order.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Component c in s_Tracked.ToList())
                if (c.m_Started && c.m_LiveEnabled && !c.m_Destroyed) Messages.Call(c, message, args);
        }

        internal static void Register(GameObject g) { s_Objects.Add(g); }
        internal static void Unregister(GameObject g) { s_Objects.Remove(g); }
        internal static void Track(Component c) { if (!(c is Transform)) s_Tracked.Add(c); }
        internal static void Untrack(Component c)
        {
            s_Tracked.Remove(c);
            s_Invokes.RemoveAll(i => i.owner == (object)c);
        }
        internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToList(); }
        internal static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(g => g.transform.parent == null); }
        internal static IEnumerable<Object> FindAll(Type type)
        {
            IEnumerable<GameObject> active = AllGameObjects().Where(g => g.activeInHierarchy);
            if (type == typeof(GameObject)) return active.Cast<Object>();
            return active.SelectMany(g => g.m_Components.ToList()).Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).Cast<Object>();
        }

        internal static void ScheduleDestroy(Object obj, float time) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, time)); }
        static void RunDestroys()
        {
            foreach (var d in s_Destroys.Where(d => d.Value <= Time.time).ToList())
            {
                s_Destroys.Remove(d);
                if (d.Key) d.Key.DestroyNow();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (owner ? owner.name : "") + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == (object)owner && (which == null || which(c))).ToList())
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        static bool ReadyInUpdate(Coroutine c)
        {
            if (c.m_Wait is WaitForFixedUpdate || c.m_Wait is WaitForEndOfFrame || Time.frameCount < c.m_ResumeFrame) return false;
            if (c.m_Wait is WaitForSeconds) return Time.time >= c.m_WaitUntil;
            if (c.m_Wait is Coroutine other) return other.m_Done;
            return true;
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
                if (!c.m_Done && ready(c)) Advance(c);
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator (a CustomYieldInstruction too) runs nested.
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; c.m_Stack.Clear(); }
                if (c.m_Done) return;
                if (!moved)
                {
                    if (c.m_Stack.Count > 0) c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.m_Done = true; s_Coroutines.Remove(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                if (y is Coroutine other && other.m_Done) continue;
                c.m_Wait = y;
                c.m_ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, rate = rate, frame = Time.frameCount });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry i in s_Invokes.ToList())
            {
                if (!s_Invokes.Contains(i) || i.due > Time.time || i.frame >= Time.frameCount || !i.owner.gameObject.activeInHierarchy) continue;
                if (i.rate > 0f) i.due += i.rate; else s_Invokes.Remove(i);
                System.Reflection.MethodInfo m = Messages.Find(i.owner.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Messages.Invoke(i.owner, m, null);
            }
        }
    }
}
