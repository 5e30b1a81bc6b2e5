// Not a Unity API: the engine stand-in's own control surface and machinery, used by the start, the tests and the
// other stand-ins. It keeps every GameObject, runs the frame loop (Start, Update, coroutines, LateUpdate, built-in
// behaviours, OnFrame, OnGUI, end of frame), sends the life-cycle messages by name, builds scenes from the table the
// start fills, and holds the per-frame input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long, and Time.time advances by it at the end of each
        /// frame, so waits and timed destroys run on a fixed clock rather than on Unity's measured
        /// time.
        /// </summary>
        public const float FrameStep = 1f / 60f;

        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<Vector2> Fingers = new List<Vector2>();
        // The labels and buttons that OnGUI drew in the last frame, in order.
        public static readonly List<string> GuiDrawn = new List<string>();

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static double Clock;
        internal static bool IsLoadingLevel;
        internal static int ScreenWidth = 1024;
        internal static int ScreenHeight = 768;
        internal static iPhoneGeneration DeviceGeneration = iPhoneGeneration.Unknown;
        internal static HashSet<KeyCode> KeysNow = new HashSet<KeyCode>();
        internal static HashSet<string> GuiNow = new HashSet<string>();

        private static readonly List<string> _loadedScenes = new List<string>();
        private static readonly List<KeyValuePair<string, bool>> _loads = new List<KeyValuePair<string, bool>>();
        private static readonly List<Component> _pending = new List<Component>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> _timedDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<KeyCode> _keysNext = new HashSet<KeyCode>();
        private static HashSet<string> _guiNext = new HashSet<string>();
        private static int _building;
        private static bool _quitSent;
        private static string _assetsPath;
        private static string _prefsFolder;

        public static event Action OnFrame;
        public static event Action OnReset;

        public static int FrameCount { get; private set; }

        public static bool QuitRequested { get; internal set; }

        public static IReadOnlyList<string> LoadedScenes
        {
            get { return _loadedScenes; }
        }

        public static string AssetsPath
        {
            get { return _assetsPath ??= FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory) ?? Path.GetFullPath("Assets"); }
        }

        public static string PrefsFolder
        {
            get
            {
                return _prefsFolder ??= Environment.GetEnvironmentVariable("GAME_PREFS_DIR")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GamePrefs");
            }
            set { _prefsFolder = value; }
        }

        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.IsDestroyed = true;
                go.Components.ForEach(c => c.IsDestroyed = true);
            }
            Objects.Clear();
            _loadedScenes.Clear();
            _loads.Clear();
            _pending.Clear();
            _toDestroy.Clear();
            _timedDestroy.Clear();
            _coroutines.Clear();
            _keysNext.Clear();
            KeysNow.Clear();
            _guiNext.Clear();
            GuiNow.Clear();
            GuiDrawn.Clear();
            Fingers.Clear();
            _building = 0;
            Clock = 0;
            FrameCount = 0;
            IsLoadingLevel = false;
            QuitRequested = false;
            _quitSent = false;
            Random.seed = 0;
            OnReset?.Invoke();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-3);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            FrameCount++;
            IsLoadingLevel = false;
            KeysNow = _keysNext;
            _keysNext = new HashSet<KeyCode>();
            GuiNow = _guiNext;
            _guiNext = new HashSet<string>();

            List<Component> all = Objects.ToArray().SelectMany(go => go.Components).ToList();
            List<MonoBehaviour> scripts = all.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour m in scripts)
            {
                if (!m.Started && m.Awakened && m.enabled && IsLive(m))
                {
                    m.Started = true;
                    Send(m, "Start", null);
                }
            }
            SendToStarted(scripts, "Update");
            RunCoroutines();
            SendToStarted(scripts, "LateUpdate");
            foreach (Behaviour b in all.OfType<Behaviour>().Where(b => !(b is MonoBehaviour)))
            {
                if (b.enabled && IsLive(b))
                {
                    Guard(b.EngineUpdate);
                }
            }
            foreach (Delegate handler in OnFrame?.GetInvocationList() ?? new Delegate[0])
            {
                Guard((Action)handler);
            }
            GuiDrawn.Clear();
            // OnGUI runs once per frame here, while Unity calls it several times a frame, once for
            // each GUI event such as layout and repaint.
            SendToStarted(scripts, "OnGUI");
            EndOfFrame();
        }

        public static void LoadScene(string name)
        {
            if (CheckScene(name))
            {
                Load(name, false);
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name) { IsPrefabRoot = true };
        }

        public static void PressKey(KeyCode key)
        {
            _keysNext.Add(key);
        }

        public static void PressGui(string label)
        {
            _guiNext.Add(label);
        }

        public static void SetScreen(int width, int height)
        {
            ScreenWidth = width;
            ScreenHeight = height;
        }

        public static void SetDevice(iPhoneGeneration generation)
        {
            DeviceGeneration = generation;
        }

        internal static bool CheckScene(string name)
        {
            if (!Scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene table.");
                return false;
            }
            return true;
        }

        internal static void QueueLoad(string name, bool additive)
        {
            if (CheckScene(name))
            {
                _loads.Add(new KeyValuePair<string, bool>(name, additive));
                IsLoadingLevel = true;
            }
        }

        // The application quits at the end of the frame, where OnApplicationQuit is sent.
        internal static void Quit()
        {
            QuitRequested = true;
        }

        private static void SendQuit()
        {
            _quitSent = true;
            foreach (MonoBehaviour m in Objects.ToArray().SelectMany(go => go.Components).OfType<MonoBehaviour>().ToList())
            {
                if (IsLive(m))
                {
                    Send(m, "OnApplicationQuit", null);
                }
            }
        }

        // ---- life cycle ----

        internal static bool IsLive(Component c)
        {
            return !c.IsDestroyed && !c.Pending && !c.gameObject.IsDestroyed && c.gameObject.activeInHierarchy;
        }

        internal static void Added(Component c)
        {
            if (_building > 0)
            {
                c.Pending = true;
                _pending.Add(c);
            }
            else
            {
                Activate(c);
            }
        }

        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || !IsLive(b))
            {
                return;
            }
            MonoBehaviour m = b as MonoBehaviour;
            if (m is not null && !m.Awakened)
            {
                m.Awakened = true;
                Send(m, "Awake", null);
                if (!IsLive(m))
                {
                    return;
                }
            }
            if (b.enabled && !b.EnableSent)
            {
                b.EnableSent = true;
                if (m is not null)
                {
                    Send(m, "OnEnable", null);
                }
                else
                {
                    Guard(b.EngineEnable);
                }
            }
        }

        internal static void Deactivate(Behaviour b)
        {
            if (b.EnableSent)
            {
                b.EnableSent = false;
                if (b is MonoBehaviour m)
                {
                    Send(m, "OnDisable", null);
                }
            }
        }

        // Brings every component of go and its children in line with their object's active state.
        internal static void Refresh(GameObject go)
        {
            bool live = !go.IsDestroyed && go.activeInHierarchy;
            foreach (Component c in go.Components.ToArray())
            {
                if (live)
                {
                    Activate(c);
                }
                else
                {
                    Halt(c);
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        // Stops the coroutines of a script (its object goes inactive or away) and sends OnDisable if it had OnEnable.
        private static void Halt(Component c)
        {
            if (c is MonoBehaviour m)
            {
                StopRoutines(m, co => true);
            }
            if (c is Behaviour b)
            {
                Deactivate(b);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!_methods.TryGetValue((type, name), out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = Array.Find(t.GetMethods(flags), mi => mi.Name == name && mi.GetParameters().Length <= 1);
                }
                _methods[(type, name)] = method;
            }
            return method;
        }

        // Calls the named method of m (with value if it takes a parameter); false if m has none.
        internal static bool Send(MonoBehaviour m, string name, object value)
        {
            MethodInfo method = FindMessage(m.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                // When a message method returns IEnumerator, such as a coroutine Start, its
                // iterator is dropped here, so its body never runs, whereas Unity runs it as a
                // coroutine.
                method.Invoke(m, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
            }
            return true;
        }

        private static void SendToStarted(List<MonoBehaviour> scripts, string name)
        {
            foreach (MonoBehaviour m in scripts)
            {
                if (m.Started && m.enabled && IsLive(m))
                {
                    Send(m, name, null);
                }
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.gameObject.IsDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (ReferenceEquals(co.Owner, owner) && match(co))
                {
                    co.Done = true;
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Done || co.LastFrame == FrameCount)
                {
                    continue;
                }
                if (co.Owner.IsDestroyed || co.Owner.gameObject.IsDestroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Done = true;
                }
                else if (IsReady(co.Waiting, co))
                {
                    Advance(co);
                }
            }
            _coroutines.RemoveAll(co => co.Done);
        }

        private static bool IsReady(object waiting, Coroutine co)
        {
            switch (waiting)
            {
                case WaitForSeconds _:
                    return Clock >= co.ResumeAt - 1e-6;
                case WWW www:
                    return www.isDone;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine other:
                    return other.Done;
                default:
                    return true;
            }
        }

        private static void Advance(Coroutine co)
        {
            co.LastFrame = FrameCount;
            bool more;
            try
            {
                more = co.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                co.Done = true;
                foreach (Coroutine waiter in _coroutines.ToArray())
                {
                    if (!waiter.Done && ReferenceEquals(waiter.Waiting, co) && waiter.LastFrame != FrameCount)
                    {
                        Advance(waiter);
                    }
                }
                return;
            }
            co.Waiting = co.Routine.Current;
            if (co.Waiting is WaitForSeconds wait)
            {
                co.ResumeAt = Clock + wait.Seconds;
            }
            else if (co.Waiting is IEnumerator nested)
            {
                co.Waiting = StartRoutine(co.Owner, nested, null);
            }
        }

        // ---- destruction and scenes ----

        internal static void MarkDestroy(Object obj, float delay)
        {
            if (obj is null)
            {
                return;
            }
            if (delay > 0f)
            {
                _timedDestroy.Add(new KeyValuePair<Object, double>(obj, Clock + delay));
            }
            else if (!_toDestroy.Contains(obj))
            {
                _toDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.IsDestroyed)
            {
                return;
            }
            // A Transform passed here matches none of the branches below and is left in place with
            // no message, while Unity refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                DestroyTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Halt(c);
                if (c is MonoBehaviour m && m.Awakened)
                {
                    Send(m, "OnDestroy", null);
                }
                c.gameObject.Components.Remove(c);
                c.IsDestroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.IsDestroyed = true;
            }
        }

        private static void DestroyTree(GameObject root)
        {
            var all = new List<GameObject>();
            Collect(root, all);
            all.ForEach(go => Array.ForEach(go.Components.ToArray(), Halt));
            foreach (GameObject go in all)
            {
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is MonoBehaviour m && m.Awakened)
                    {
                        Send(m, "OnDestroy", null);
                    }
                }
            }
            root.transform.parent?.Children.Remove(root.transform);
            foreach (GameObject go in all)
            {
                go.IsDestroyed = true;
                go.Components.ForEach(c => c.IsDestroyed = true);
            }
            Objects.RemoveAll(go => go.IsDestroyed);
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.Children)
            {
                Collect(child.gameObject, all);
            }
        }

        private static void EndOfFrame()
        {
            if (QuitRequested && !_quitSent)
            {
                SendQuit();
            }
            for (int i = _timedDestroy.Count - 1; i >= 0; i--)
            {
                if (Clock >= _timedDestroy[i].Value - 1e-6)
                {
                    MarkDestroy(_timedDestroy[i].Key, 0f);
                    _timedDestroy.RemoveAt(i);
                }
            }
            while (_toDestroy.Count > 0)
            {
                Object[] batch = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            while (_loads.Count > 0)
            {
                KeyValuePair<string, bool> load = _loads[0];
                _loads.RemoveAt(0);
                Load(load.Key, load.Value);
            }
            Clock += FrameStep;
            KeysNow.Clear();
            GuiNow.Clear();
        }

        private static void Load(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in Objects.ToArray())
                {
                    if (!go.IsDestroyed && go.transform.parent is null && !go.DontDestroy && !go.IsPrefabRoot)
                    {
                        DestroyTree(go);
                    }
                }
                _loadedScenes.Clear();
            }
            _loadedScenes.Add(name);
            _building++;
            try
            {
                Scenes[name]();
            }
            finally
            {
                if (--_building == 0)
                {
                    for (int i = 0; i < _pending.Count; i++)
                    {
                        _pending[i].Pending = false;
                        Activate(_pending[i]);
                    }
                    _pending.Clear();
                }
            }
        }

        private static string FindAssets(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets")))
                {
                    return Path.Combine(dir.FullName, "Assets");
                }
            }
            return null;
        }
    }
}
